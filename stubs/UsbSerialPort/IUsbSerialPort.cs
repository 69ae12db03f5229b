// Stands in for the USB serial port library, which can't be had here: only the members that src/ uses.
using System;

namespace UsbSerialPort
{
     public interface IUsbSerialPort : IDisposable
     {
          void Write(Byte[] data);
          event EventHandler<UsbSerialPortReceiveEventArgs> DataReceivedEvent;
          event EventHandler<UsbSerialPortSendEventArgs> DataSentEvent;
          event EventHandler DeviceRemovedEvent;
     }
}
