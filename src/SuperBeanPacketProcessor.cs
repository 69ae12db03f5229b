/*
 * Writes packets to a USB serial port and rebuilds escaped, delimited frames from the bytes the
 * port reports as received and as sent. Two separate state machines handle one byte at a time.
 * Each keeps its current state in a delegate field, removes escapes and collects the bytes between
 * the begin and end markers. A received frame is raised only if its trailing two-byte checksum
 * matches. A sent frame is raised with its checksum bytes dropped and not checked. The state is
 * kept between port events, so a frame or an escape can span several chunks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UsbSerialPort;
using Gea3Packets;
using Utilities;
using Utilities.CRC;

namespace SuperBeanPacketLayer
{
     public sealed class SuperBeanPacketProcessor : ISuperBeanPacketProcessor
     {
          public event EventHandler DeviceRemovedEvent;
          public event EventHandler<SuperBeanPacketEventArgs> PacketSentEvent;
          public event EventHandler<SuperBeanPacketEventArgs> PacketReceivedEvent;

          /// <summary>
          /// These are the framing markers: an escape byte makes the next byte literal, and the
          /// begin and end bytes delimit a frame.
          /// </summary>
          private const Byte escapeCharacter = 0xE0;
          private const Byte escapeBegin = 0xE2;
          private const Byte escapeEnd = 0xE3;

          private readonly IUsbSerialPort serialPort;

          private delegate void ProcessByteState(Byte dataByte);

          /// <summary>
          /// The current receive and send handlers stay in place between port events, so a frame
          /// split over several chunks continues where it stopped.
          /// </summary>
          private ProcessByteState receiveState;
          private ProcessByteState sentState;
          /// <summary>
          /// Holds the unescaped bytes of the frame in progress: the payload, then two checksum
          /// bytes once the end marker arrives.
          /// </summary>
          private List<Byte> receivedData = new List<Byte>();
          private List<Byte> sentData = new List<Byte>();

          /// <summary>
          /// This seed is passed to the checksum routine when received frames are checked.
          /// </summary>
          private readonly UInt16 crcSeed = 0x1021;

          public SuperBeanPacketProcessor(IUsbSerialPort serialPort)
          {
               this.serialPort = serialPort;

               this.serialPort.DataReceivedEvent += this.OnDataReceived;
               this.serialPort.DataSentEvent += this.OnDataSent;
               // Raises the port's removal notice again, with this processor as the sender.
               this.serialPort.DeviceRemovedEvent += (sender, args) => DeviceRemovedEvent.Raise(this);

               receiveState = this.ReceiveState_LookForPacket;
               sentState = this.SendState_LookForPacket;
          }

          public void WritePacket(GadPacket packet)
          {
               this.serialPort.Write((new SuperBeanPacket(packet.Packet)).Packet);
          }

          /// <summary>
          /// look thru received data for packets
          /// </summary>
          private void ReceiveState_LookForPacket(Byte dataByte)
          {
               // A begin marker discards any partial frame, so stray bytes between frames and
               // interrupted frames are dropped.
               if (dataByte == escapeBegin)
               {
                    this.receivedData.Clear();
                    return;
               }

               if (dataByte == escapeCharacter)
               {
                    // The next byte is stored as it is, even if it equals a marker; for example E0
                    // E3 stores E3 and does not end the frame.
                    receiveState = this.ReceiveState_SaveByteAfterEscape;
                    return;
               }

               if (dataByte == escapeEnd)
               {
                    this.ConfirmCrc();

                    // The buffer is cleared after the check whether or not the checksum matched.
                    this.receivedData.Clear();

                    return;
               }

               this.receivedData.Add(dataByte);
          }

          private void ReceiveState_SaveByteAfterEscape(Byte dataByte)
          {
               this.receivedData.Add(dataByte);

               receiveState = this.ReceiveState_LookForPacket;
          }

          /// <summary>
          /// confirm the CRC in the message, will toss the packet if incorrect
          /// </summary>
          private void ConfirmCrc()
          {
               // A frame with fewer than two bytes makes the indexing throw. The empty catch then
               // drops it just as it drops a checksum mismatch, and it also swallows exceptions
               // from the checksum routine or from event handlers.
               try
               {
                    int length = this.receivedData.Count;

                    // The last two bytes are the checksum, high byte first; for example, trailing
                    // bytes 0x12, 0x34 give 0x1234.
                    UInt16 packetCRC = (UInt16)((this.receivedData[length - 2] << 8) + this.receivedData[length - 1]);

                    this.receivedData.RemoveRange(length - 2, 2); // discard CRC bytes

                    // The checksum is computed over the payload only, after the two checksum bytes
                    // have been removed.
                    UInt16 crc = Crc16Ccitt.ProcessBytes(this.receivedData, crcSeed);

                    if (packetCRC == crc)
                    {
                         // The event gets a copy, as the buffer is cleared right after the
                         // handlers return.
                         this.PacketReceivedEvent.Raise(this, new SuperBeanPacketEventArgs(this.receivedData.ToArray()));
                    }
               }
               catch { }
          }

          private void OnDataReceived(Object sender, UsbSerialPortReceiveEventArgs args)
          {
               IEnumerable<Byte> data;

               // Takes one chunk from the event's collection, waiting with no time limit, and
               // feeds it byte by byte through the current receive state.
               if (args.bytesReceived.TryTake(out data, Timeout.Infinite))
               {
                    foreach (var dataByte in data)
                    {
                         this.receiveState(dataByte);
                    }
               }
          }

          /// <summary>
          /// look thru the transmitted data for packets
          /// </summary>
          private void SendState_LookForPacket(Byte dataByte)
          {
               if (dataByte == escapeBegin)
               {
                    this.sentData.Clear();
                    return;
               }

               if (dataByte == escapeCharacter)
               {
                    this.sentState = this.SendState_SaveByteAfterEscape;
                    return;
               }

               if (dataByte == escapeEnd)
               {
                    int length = this.sentData.Count;

                    // The two trailing checksum bytes are removed without being checked.
                    this.sentData.RemoveRange(length - 2, 2); // discard CRC bytes

                    this.PacketSentEvent.Raise(this, new SuperBeanPacketEventArgs(this.sentData.ToArray()));

                    this.sentData.Clear();

                    return;
               }

               this.sentData.Add(dataByte);
          }

          private void SendState_SaveByteAfterEscape(Byte dataByte)
          {
               this.sentData.Add(dataByte);

               this.sentState = this.SendState_LookForPacket;
          }

          private void OnDataSent(Object sender, UsbSerialPortSendEventArgs args)
          {
               // Unlike the receive side, the bytes are read directly from the event arguments,
               // with no wait.
               foreach (Byte dataByte in args.bytesSent)
               {
                    this.sentState(dataByte);
               }
          }

          public void Dispose()
          {
               // Disposes the port passed to the constructor, so this processor owns the port's
               // lifetime.
               this.serialPort.Dispose();
          }
     }
}
