/*
 * Computes an 8-bit CRC through a 256-entry lookup table built from the chosen polynomial, most
 * significant bit first, with a zero start value and no final XOR; the Table property lets callers
 * read or replace that table.
 */
using System;

public class CRC8Calc
{
    private byte[] table = new byte[256];

    public CRC8Calc(CRC8_POLY polynomial)
    {
        table = GenerateTable(polynomial);
    }

    public byte Checksum(params byte[] val)
    {
        if (val == null)
        {
            throw new ArgumentNullException("val");
        }

        byte crc = 0x00;
        foreach (byte b in val)
        {
            // Each byte takes one table lookup on the running CRC XOR the byte; an empty array
            // returns 0.
            crc = table[crc ^ b];
        }

        return crc;
    }

    public byte[] Table
    {
        get { return table; }
        set { table = value; }
    }

    public byte[] GenerateTable(CRC8_POLY polynomial)
    {
        byte[] csTable = new byte[256];

        for (int i = 0; i < 256; ++i)
        {
            int curr = i;
            for (int j = 0; j < 8; ++j)
            {
                if ((curr & 0x80) != 0)
                {
                    curr = (curr << 1) ^ (int)polynomial;
                }
                else
                {
                    curr <<= 1;
                }
            }

            csTable[i] = (byte)curr;
        }

        return csTable;
    }
}
