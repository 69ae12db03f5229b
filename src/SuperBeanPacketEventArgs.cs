/*
 * Carries the bytes of one packet to handlers of the packet processor's sent and received events.
 */
using System;
using System.Collections.Generic;

namespace SuperBeanPacketLayer
{
     public class SuperBeanPacketEventArgs : EventArgs
     {
          public readonly IEnumerable<byte> packet;

          public SuperBeanPacketEventArgs(IEnumerable<byte> packet)
          {
               this.packet = packet;
          }
     }
}
