/*
 * Checks a CRC-8 over the CCITT polynomial against a check string, an SMBus packet error code,
 * empty input and null input.
 */
using System;
using System.Text;
using Xunit;

public class CRC8CalcTests
{
    private readonly CRC8Calc crc8 = new CRC8Calc(CRC8_POLY.CRC8_CCITT);

    [Fact]
    public void Checksum_GivesTheSmbusCheckValue()
    {
        Assert.Equal(0xF4, crc8.Checksum(Encoding.ASCII.GetBytes("123456789")));
    }

    /// <summary>
    /// The read address 0x17 is the write address 0x16 with its low read bit set.
    /// </summary>
    [Fact]
    public void Checksum_GivesThePacketErrorCodeOfAVoltageRead()
    {
        // Write address, command 0x09, read address, then 12000 mV low byte first.
        Assert.Equal(0xE2, crc8.Checksum(0x16, 0x09, 0x17, 0xE0, 0x2E));
    }

    [Fact]
    public void Checksum_OfEmptyInputIsZero()
    {
        // With no bytes fed in, the register keeps its zero start value.
        Assert.Equal(0, crc8.Checksum());
    }

    [Fact]
    public void Checksum_OfNullThrows()
    {
        Assert.Throws<ArgumentNullException>(() => crc8.Checksum(null));
    }
}
