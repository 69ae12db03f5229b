using System;
using System.Linq;
using Gea3Packets;
using SuperBeanPacketLayer;
using UsbSerialPort;

// Each argument is one message in hex; the loopback port hands every frame written back as received.
LoopbackUsbSerialPort port = new LoopbackUsbSerialPort();

using (SuperBeanPacketProcessor processor = new SuperBeanPacketProcessor(port))
{
     processor.PacketSentEvent += (sender, e) => Console.WriteLine("sent:     " + Convert.ToHexString(e.packet.ToArray()));
     processor.PacketReceivedEvent += (sender, e) => Console.WriteLine("received: " + Convert.ToHexString(e.packet.ToArray()));
     processor.DeviceRemovedEvent += (sender, e) => Console.WriteLine("device removed");

     foreach (String message in args)
     {
          processor.WritePacket(new GadPacket(Convert.FromHexString(message)));
     }

     port.Unplug();
}
