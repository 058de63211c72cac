// Stand-in for the label printer (a device): listens on 127.0.0.1 at the printer's raw port and
// appends each label it receives, one connection a label, to a file.
// Usage: LabelPrinter.exe PORT FILE
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LabelPrinterStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Listen(int.Parse(args[0]), args[1]);
        }

        public static void Listen(int port, string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream()))
                {
                    File.AppendAllText(path, reader.ReadToEnd() + Environment.NewLine);
                }
            }
        }
    }
}
