/*
 * Declares the contract for writing packets to a device and reporting packets sent, packets
 * received and device removal.
 */
using System;
using Gea3Packets;

namespace SuperBeanPacketLayer
{
     public interface ISuperBeanPacketProcessor : IDisposable
     {
          void WritePacket(GadPacket packet);
          event EventHandler<SuperBeanPacketEventArgs> PacketSentEvent;
          event EventHandler<SuperBeanPacketEventArgs> PacketReceivedEvent;
          event EventHandler DeviceRemovedEvent;
     }
}
