using System;

namespace Gea3Packets
{
     /// <summary>
     /// One message to be framed, as its unframed bytes.
     /// </summary>
     public class GadPacket
     {
          public Byte[] Packet { get; }

          public GadPacket(Byte[] packet)
          {
               this.Packet = packet;
          }
     }
}
