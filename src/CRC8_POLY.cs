/// <summary>
/// Generator polynomials for CRC8Calc, without the x^8 term.
/// </summary>
public enum CRC8_POLY
{
    // x^8 + x^2 + x + 1: the SMBus packet error code.
    CRC8_CCITT = 0x07
}
