namespace Pyramid {
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Web;

    /// <summary>Hanterar Pyramid-anrop.</summary>
    internal class WebService : WtsClient, IHttpHandler {
        public WebService(int companyNumber) : base(companyNumber) { }

        public bool IsReusable {
            get { return false; }
        }

        /// <summary>Ansvarar för kommunikationen med klientprogrammen.</summary>
        public void ProcessRequest(HttpContext context) {
            var request = context.Request;
            var response = context.Response;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            // Svara med samma teckenkodning som anropet.
            response.ContentEncoding = request.ContentEncoding;
            response.Charset = response.ContentEncoding.BodyName;
            response.ContentType = "text/xml"; // Inget annat varianter ska väl förekomma än text/xml, men det kan väl inte skada om vi fungerar som om SOAP 1.2? Behöver inte vara något problem.
            if (request.ContentType == "application/soap+xml") response.ContentType = "application/soap+xml";

            IPAddress wtsAddress = this.GetWtsAddress();
            int port = this.GetEnginePort(wtsAddress);
            // Försök ansluta till motorn:
            using (var tcpClient = new TcpClient(wtsAddress.AddressFamily)) { // Connection is closed by the using clause.
                tcpClient.Connect(wtsAddress, port);
                using (var tcpStream = tcpClient.GetStream()) {
                    using (var tcpWriter = new StreamWriter(tcpStream, Encoding.GetEncoding("iso-8859-1"))) {
                        int length;
                        switch (request.ContentEncoding.BodyName) {
                        case "iso-8859-1": tcpWriter.Write((char)128); break;
                        case "utf-8": tcpWriter.Write((char)129); break;
                        case "utf-16": tcpWriter.Write((char)132); break;
                        default:
                            throw new Fault("Teckenkodningen " + request.ContentEncoding.BodyName + " stöds inte. Använd iso-8859-1, utf-8 eller utf-16.");
                        }

                        length = 8 + 1 + 25 + 150 + request.TotalBytes;
                        if (length <= 9999999) {
                            tcpWriter.Write(length.ToString("0000000"));
                        } else {
                            throw new Fault("Anropets datamängd kan inte överstiga " + (9999999 - 8 - 1 - 25 - 150) + " bytes. Anropets datamängd är " + request.TotalBytes + " bytes.");
                        }

                        tcpWriter.Write(request.Url.Query.ToLower() == "?wsdl" ? 'l' : 'w'); // Options
                        tcpWriter.Write(request.UserHostAddress.PadRight(25, '\0').Substring(0, 25)); // IP-address
                        tcpWriter.Write(request.Url.GetLeftPart(UriPartial.Path).PadRight(150, '\0').Substring(0, 150)); // Referrer URL
                        tcpWriter.Flush();

                        // Skriv anropet till motorn:
                        request.InputStream.CopyTo(tcpStream);
                        tcpStream.Flush();

                        // Läs svaret från motorn:
                        byte[] socketBuffer = new byte[8];
                        int bytesRead = tcpStream.Read(socketBuffer, 0, 8);
                        if (bytesRead < 8) throw new Fault("WTS returnerade ofullständigt svar. (Returnerad headerlängd: " + bytesRead + " bytes)");

                        // Skicka tillbaka svaret till klienten:
                        tcpStream.CopyTo(response.OutputStream);
                    }
                }
            }
        }
    }
}
