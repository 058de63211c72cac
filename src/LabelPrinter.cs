using System;
using System.Net.Sockets;
using System.Text;

namespace GalriTec.Velvalin.UnitMaster
{
    /// <summary>
    /// The label printer: sends each label format (ZPL) to the printer's raw TCP port. A format opens with ^XA and
    /// BuildVelvalinLabel adds its last lines after the template, so the printer closes each one with ^XZ.
    /// </summary>
    public class LabelPrinter
    {
        private readonly string host;
        private readonly int port;

        public LabelPrinter(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public void SendLabelFormat(string labelFormat)
        {
            if (labelFormat == null)
            {
                throw new ArgumentNullException(nameof(labelFormat));
            }
            var data = Encoding.UTF8.GetBytes(labelFormat + "^XZ");
            using (var client = new TcpClient(host, port))
            using (var stream = client.GetStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
