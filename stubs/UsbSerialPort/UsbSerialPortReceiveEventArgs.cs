// Stands in for the USB serial port library, which can't be had here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UsbSerialPort
{
     public class UsbSerialPortReceiveEventArgs : EventArgs
     {
          /// <summary>
          /// The port's queue of chunks read; a handler takes the chunk it is told of.
          /// </summary>
          public readonly BlockingCollection<IEnumerable<Byte>> bytesReceived;

          public UsbSerialPortReceiveEventArgs(BlockingCollection<IEnumerable<Byte>> bytesReceived)
          {
               this.bytesReceived = bytesReceived;
          }
     }
}
