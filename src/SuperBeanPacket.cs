using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.CRC;

namespace SuperBeanPacketLayer
{
     /// <summary>
     /// Frames a payload as SuperBeanPacketProcessor decodes it: the start byte, then the payload and
     /// its checksum (high byte first) with each start, end or escape byte escaped, then the end byte.
     /// </summary>
     public class SuperBeanPacket
     {
          private const Byte escapeCharacter = 0xE0;
          private const Byte escapeBegin = 0xE2;
          private const Byte escapeEnd = 0xE3;

          private const UInt16 crcSeed = 0x1021;

          public Byte[] Packet { get; }

          public SuperBeanPacket(Byte[] payload)
          {
               UInt16 crc = Crc16Ccitt.ProcessBytes(payload, crcSeed);
               List<Byte> frame = new List<Byte> { escapeBegin };

               foreach (Byte dataByte in payload.Append((Byte)(crc >> 8)).Append((Byte)crc))
               {
                    if (dataByte == escapeCharacter || dataByte == escapeBegin || dataByte == escapeEnd)
                    {
                         frame.Add(escapeCharacter);
                    }

                    frame.Add(dataByte);
               }

               frame.Add(escapeEnd);
               this.Packet = frame.ToArray();
          }
     }
}
