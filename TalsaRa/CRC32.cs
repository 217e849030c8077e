using System;
using System.Security.Cryptography;

namespace TalsaRa
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) checksum of the pipe frames.
    /// The hash is 4 bytes in the order BitConverter writes the other frame fields.
    /// </summary>
    public sealed class CRC32 : HashAlgorithm
    {
        static readonly uint[] table = CreateTable();

        uint crc;

        public CRC32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        static uint[] CreateTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public override void Initialize()
        {
            crc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
                crc = table[(crc ^ array[i]) & 0xFF] ^ (crc >> 8);
        }

        protected override byte[] HashFinal()
        {
            return BitConverter.GetBytes(~crc);
        }
    }
}
