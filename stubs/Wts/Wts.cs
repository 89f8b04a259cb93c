// Ersättning för WTS, affärssystemets server, som inte finns här. Startas som
//   Wts.exe <portnr för porttjänsten> <filmapp> <företagsnr>=<motorns portnr> ...
// Porttjänsten svarar företagets motorport, 0 för ett företag med port 0 (tillfälligt inte nåbart)
// och -1 för ett företag som inte anges. Varje motor svarar på webbtjänstens header och anrop.
namespace Wts {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Xml;

    static class Program {
        static string fileFolder;

        static void Main(string[] args) {
            fileFolder = args[1];
            var ports = new Dictionary<string, int>();
            for (int i = 2; i < args.Length; i++) {
                string[] parts = args[i].Split('=');
                ports[parts[0]] = int.Parse(parts[1]);
                if (ports[parts[0]] > 0) Listen(ports[parts[0]], Engine);
            }
            Listen(int.Parse(args[0]), stream => {
                var company = new StringBuilder();
                for (int b = stream.ReadByte(); b > 0; b = stream.ReadByte()) company.Append((char) b);
                int port;
                byte[] answer = Encoding.ASCII.GetBytes((ports.TryGetValue(company.ToString(), out port) ? port : -1).ToString());
                stream.Write(answer, 0, answer.Length);
            });
            Console.WriteLine("WTS lyssnar på port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Tar emot anslutningar på porten och låter handler svara på var och en.</summary>
        static void Listen(int port, Action<NetworkStream> handler) {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() => {
                for (;;) {
                    var client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(state => {
                        using (client)
                        using (var stream = client.GetStream()) {
                            try {
                                handler(stream);
                            } catch (Exception ex) {
                                Console.WriteLine(ex.Message);
                            }
                        }
                    });
                }
            }).Start();
        }

        static byte[] ReadBytes(Stream stream, int count) {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n) {
                n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException();
            }
            return buffer;
        }

        /// <summary>Läser headern (teckenkodning, längd, option, adress, URL) och anropet och svarar med 8 bytes header och svaret.</summary>
        static void Engine(NetworkStream stream) {
            byte[] header = ReadBytes(stream, 184);
            Encoding encoding;
            switch (header[0]) {
            case 128: encoding = Encoding.GetEncoding("iso-8859-1"); break;
            case 129: encoding = new UTF8Encoding(false); break;
            case 132: encoding = new UnicodeEncoding(false, false); break;
            default: return;
            }
            int length = int.Parse(Encoding.ASCII.GetString(header, 1, 7));
            char option = (char) header[8];
            string url = Encoding.GetEncoding("iso-8859-1").GetString(header, 34, 150).TrimEnd('\0');
            string content = encoding.GetString(ReadBytes(stream, length - 184));
            byte[] answer;
            switch (option) {
            case 'w':
                var request = new XmlDocument();
                request.LoadXml(content);
                var body = request.DocumentElement.LastChild;
                answer = encoding.GetBytes("<soap:Envelope xmlns:soap=\"" + body.NamespaceURI + "\"><soap:Body><Response>" + body.InnerXml + "</Response></soap:Body></soap:Envelope>");
                break;
            case 'l':
                answer = encoding.GetBytes("<definitions xmlns=\"http://schemas.xmlsoap.org/wsdl/\" xmlns:soap=\"http://schemas.xmlsoap.org/wsdl/soap/\"><service name=\"Pyramid\"><port name=\"PyramidSoap\"><soap:address location=\"" + System.Security.SecurityElement.Escape(url) + "\" /></port></service></definitions>");
                break;
            case 'f':
                string file = Path.Combine(fileFolder, Path.GetFileName(content));
                if (!File.Exists(file)) return;
                answer = File.ReadAllBytes(file);
                break;
            default:
                return;
            }
            var output = new MemoryStream();
            output.WriteByte(header[0]);
            output.Write(Encoding.ASCII.GetBytes((8 + answer.Length).ToString("0000000")), 0, 7);
            output.Write(answer, 0, answer.Length);
            output.WriteTo(stream);
        }
    }
}
