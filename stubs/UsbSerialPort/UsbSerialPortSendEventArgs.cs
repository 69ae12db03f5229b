// Stands in for the USB serial port library, which can't be had here.
using System;
using System.Collections.Generic;

namespace UsbSerialPort
{
     public class UsbSerialPortSendEventArgs : EventArgs
     {
          public readonly IEnumerable<Byte> bytesSent;

          public UsbSerialPortSendEventArgs(IEnumerable<Byte> bytesSent)
          {
               this.bytesSent = bytesSent;
          }
     }
}
