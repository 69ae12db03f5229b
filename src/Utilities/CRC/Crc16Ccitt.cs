/*
 * Computes a 16-bit CRC over a byte sequence from a caller-given starting value, folding each byte
 * into the register's high half and shifting it out bit by bit; empty input returns the seed
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace Utilities.CRC
{
     /// <summary>
     /// CRC-16/CCITT: polynomial 0x1021, most significant bit first, no final XOR.
     /// </summary>
     public static class Crc16Ccitt
     {
          private const UInt16 polynomial = 0x1021;

          public static UInt16 ProcessBytes(IEnumerable<Byte> bytes, UInt16 seed)
          {
               UInt16 crc = seed;

               foreach (Byte dataByte in bytes)
               {
                    crc ^= (UInt16)(dataByte << 8);

                    for (int bit = 0; bit < 8; bit++)
                    {
                         // A set top bit is shifted out and the polynomial XORed in; the cast
                         // drops bit 16.
                         crc = (crc & 0x8000) != 0 ? (UInt16)((crc << 1) ^ polynomial) : (UInt16)(crc << 1);
                    }
               }

               return crc;
          }
     }
}
