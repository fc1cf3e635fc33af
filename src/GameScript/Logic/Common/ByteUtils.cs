/*
 * Reads and writes 32-bit integers in byte arrays in little-endian order, with the byte at
 * startIndex holding the lowest 8 bits.
 */
using UnityEngine;

public class ByteUtils
{
    /// <summary>
    /// 从byte数组读取int，从startIndex开始4位
    /// </summary>
    public static int GetInt32(byte[] bytes, int startIndex)
    {
        // Bytes {0x01, 0x02, 0x00, 0x00} read as 0x0201 = 513. The top byte shifted by 24 carries
        // the sign, so 0xFF in all four bytes gives -1.
        return 0
            + (bytes[startIndex]
            + ((bytes[startIndex + 1]) << 8)
            + ((bytes[startIndex + 2]) << 16)
            + ((bytes[startIndex + 3]) << 24));
    }

    /// <summary>
    /// Returns 4, the count of bytes written, so the result can advance a write offset. Each byte
    /// cast keeps only the low 8 bits of the shifted value.
    /// </summary>
    public static int WriteInt32(byte[] bytes, int startIndex, int value)
    {
        bytes[startIndex] = (byte)(value);
        bytes[startIndex + 1] = (byte)(value >> 8);
        bytes[startIndex + 2] = (byte)(value >> 16);
        bytes[startIndex + 3] = (byte)(value >> 24);
        return 4;
    }
}
