/*
 * Drives a SuperBeanPacketProcessor over a LoopbackUsbSerialPort, so each frame written comes
 * straight back as received. The constructor routes the processor's sent and received events into
 * lists; each test then writes a payload, unplugs the port, disposes the processor or feeds raw
 * bytes in, and checks what results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gea3Packets;
using SuperBeanPacketLayer;
using UsbSerialPort;
using Xunit;

namespace SuperBeanPacketLayer.Tests
{
     public class SuperBeanPacketProcessorTests
     {
          /// <summary>
          /// Besides 0x01, it holds the escape, start and end bytes, so one frame covers every
          /// escape case.
          /// </summary>
          private static readonly Byte[] payload = { 0x01, 0xE0, 0xE2, 0xE3 };

          private readonly LoopbackUsbSerialPort port = new LoopbackUsbSerialPort();
          private readonly SuperBeanPacketProcessor processor;
          private readonly List<IEnumerable<Byte>> sent = new List<IEnumerable<Byte>>();
          private readonly List<IEnumerable<Byte>> received = new List<IEnumerable<Byte>>();

          public SuperBeanPacketProcessorTests()
          {
               this.processor = new SuperBeanPacketProcessor(this.port);
               // The handlers keep each packet as raised, without a copy.
               this.processor.PacketSentEvent += (sender, e) => this.sent.Add(e.packet);
               this.processor.PacketReceivedEvent += (sender, e) => this.received.Add(e.packet);
          }

          [Fact]
          public void WritePacketWritesEscapedFrameWithChecksum()
          {
               Byte[] written = null;
               this.port.DataSentEvent += (sender, e) => written = e.bytesSent.ToArray();

               // Expected: start byte E2, 01 as is, then E0, E2 and E3 each preceded by E0, the
               // checksum C7 49 unescaped, end byte E3.
               this.processor.WritePacket(new GadPacket(payload));

               // CRC-16/CCITT of the payload with the seed 0x1021 is 0xC749, worked out by hand.
               Assert.Equal(new Byte[] { 0xE2, 0x01, 0xE0, 0xE0, 0xE0, 0xE2, 0xE0, 0xE3, 0xC7, 0x49, 0xE3 }, written);
          }

          [Fact]
          public void WrittenPayloadIsRaisedUnframedAsSent()
          {
               this.processor.WritePacket(new GadPacket(payload));

               // Equal compares contents, so the one raised packet must match the payload bytes,
               // without framing or checksum.
               Assert.Equal(new[] { payload }, this.sent);
          }

          [Fact]
          public void LoopedBackPayloadIsRaisedUnframedAsReceived()
          {
               this.processor.WritePacket(new GadPacket(payload));

               Assert.Equal(new[] { payload }, this.received);
          }

          [Fact]
          public void DeviceRemovalReachesCallerWithProcessorAsSender()
          {
               Object removedBy = null;
               this.processor.DeviceRemovedEvent += (sender, e) => removedBy = sender;

               this.port.Unplug();

               // Same requires the processor itself as sender, not the port that raised the
               // removal.
               Assert.Same(this.processor, removedBy);
          }

          [Fact]
          public void DisposeClosesPort()
          {
               this.processor.Dispose();

               Assert.Throws<ObjectDisposedException>(() => this.port.Write(new Byte[] { 0xE2, 0xE3 }));
          }

          /// <summary>
          /// The first two cases carry the same 05 06 payload and differ only in checksum, A8 04
          /// versus A8 03, so only the second is accepted.
          /// </summary>
          [Theory]
          [InlineData(new Byte[] { 0xE2, 0x05, 0x06, 0xA8, 0x04, 0xE3 }, new Byte[0])] // wrong checksum: dropped
          [InlineData(new Byte[] { 0xE2, 0x0A, 0x0B, 0xE2, 0x05, 0x06, 0xA8, 0x03, 0xE3 }, new Byte[] { 0x05, 0x06 })] // start byte discards 0A 0B
          [InlineData(new Byte[] { 0xE2, 0x0A, 0xE3, 0xE2, 0xE3 }, new Byte[0])] // under two bytes: dropped, no exception
          public void ReceivingSideKeepsOnlyWholeFramesWithRightChecksum(Byte[] frames, Byte[] expected)
          {
               this.port.ReceiveFromDevice(frames);

               // SelectMany joins all raised packets, so an empty expectation means no packet
               // bytes were raised.
               Assert.Equal(expected, this.received.SelectMany(packet => packet));
          }
     }
}
