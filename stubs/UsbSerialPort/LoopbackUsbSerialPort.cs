// Stands in for the device and its USB adapter, which these machines don't have: a port whose
// transmit line is wired to its receive line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UsbSerialPort
{
     public sealed class LoopbackUsbSerialPort : IUsbSerialPort
     {
          public event EventHandler<UsbSerialPortReceiveEventArgs> DataReceivedEvent;
          public event EventHandler<UsbSerialPortSendEventArgs> DataSentEvent;
          public event EventHandler DeviceRemovedEvent;

          private readonly BlockingCollection<IEnumerable<Byte>> bytesReceived = new BlockingCollection<IEnumerable<Byte>>();
          private Boolean isClosed;

          public void Write(Byte[] data)
          {
               ObjectDisposedException.ThrowIf(this.isClosed, this);

               this.DataSentEvent?.Invoke(this, new UsbSerialPortSendEventArgs(data));
               this.ReceiveFromDevice(data);
          }

          /// <summary>
          /// Stands for the device sending bytes: they are queued as one chunk.
          /// </summary>
          public void ReceiveFromDevice(Byte[] data)
          {
               this.bytesReceived.Add(data);
               this.DataReceivedEvent?.Invoke(this, new UsbSerialPortReceiveEventArgs(this.bytesReceived));
          }

          /// <summary>
          /// Stands for pulling the adapter out.
          /// </summary>
          public void Unplug()
          {
               this.DeviceRemovedEvent?.Invoke(this, EventArgs.Empty);
          }

          public void Dispose()
          {
               this.isClosed = true;
          }
     }
}
