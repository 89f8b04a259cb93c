/*
 * Connects a request to a company's engine through a WTS host. CallEngine first resolves the host
 * address, then asks the WTS service on the configured port which port serves the company,
 * retrying while it answers 0. It then opens a second connection to that port. Over it, it sends a
 * fixed 184-byte header followed by the request body, and copies the engine's reply, minus an
 * 8-byte header, to the output. The number of port lookups is kept in
 * HttpContext.Items["WtsTries"], where LogWriter reads it.
 */
namespace Pyramid {
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Web;

    internal class WtsClient {
        protected int companyNumber;

        public WtsClient(int companyNumber) {
            this.companyNumber = companyNumber;
        }

        protected IPAddress GetWtsAddress() {
            // Every lookup of the configured name or address takes place once per call.
            IPAddress[] wtsAddresses = Dns.GetHostAddresses(Properties.Settings.Default.WtsHostNameOrAddress);
            if (wtsAddresses.Length == 0) throw new Fault("Ingen giltig IP-address för WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + ". DNS returnerade en tom lista.");
            IPAddress wtsAddress = wtsAddresses[0];
            // Picks the first IPv4 address. If there is none, the first address returned is kept.
            foreach (var address in wtsAddresses) {
                if (address.AddressFamily == AddressFamily.InterNetwork) {
                    // Använd IPv4 om available, annars IPv6.
                    wtsAddress = address;
                    break;
                }
            }
            return wtsAddress;
        }

        protected int GetEnginePort(IPAddress wtsAddress) {
            // The counter is reset for each call, so the logged value counts only the lookups made
            // for this request.
            HttpContext.Current.Items["WtsTries"] = 0;
            for (;;) {
                HttpContext.Current.Items["WtsTries"] = (int) HttpContext.Current.Items["WtsTries"] + 1;
                string exceptionInfo = "WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + " Port: " + Properties.Settings.Default.WtsPort;
                // Each attempt opens a new connection to the WTS service and asks once for the
                // port.
                using (var tcpClient = new TcpClient(wtsAddress.AddressFamily)) { // Connection is closed by the using clause.
                    int port = -1;
                    try {
                        tcpClient.Connect(wtsAddress, Properties.Settings.Default.WtsPort);
                        using (NetworkStream tcpStream = tcpClient.GetStream()) {
                            // The company number is sent as ASCII digits followed by a NUL byte;
                            // for company 7 that is the two bytes '7' and 0.
                            byte[] sendBuffer = Encoding.ASCII.GetBytes("" + companyNumber + "\0");
                            tcpStream.Write(sendBuffer, 0, sendBuffer.Length);
                            tcpStream.Flush();
                            byte[] receiveBuffer = new byte[100];
                            // One Read of at most 100 bytes is taken as the whole answer, which
                            // must parse as an integer.
                            int receivedByteCount = tcpStream.Read(receiveBuffer, 0, receiveBuffer.Length);
                            if (receivedByteCount == 0) throw new Fault("Tomt svar från WTS-tjänsten när WTS-tjänsten skulle returnera portnr.", exceptionInfo);
                            if (!Int32.TryParse(Encoding.ASCII.GetString(receiveBuffer, 0, receivedByteCount), out port)) throw new Fault("WTS-tjänsten returnerade icke-numeriskt svar när WTS-tjänsten skulle returnera portnr: '" + Encoding.ASCII.GetString(receiveBuffer, 0, receivedByteCount) + "' (" + receivedByteCount + " bytes)");
                        }
                    } catch (SocketException socketException) {
                        // A refused connection becomes a Fault with an explanatory message. Other
                        // socket errors are wrapped in a plain Exception, which ErrorCatcher logs.
                        // When Fault(Exception) later wraps it, the socket codes are added to the
                        // message.
                        if (socketException.SocketErrorCode == System.Net.Sockets.SocketError.ConnectionRefused) {
                            throw new Fault("Kan inte ansluta till WTS-tjänsten. Är WTS-tjänsten avstängd? WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + " Adress: " + wtsAddress.ToString() + " Port: " + Properties.Settings.Default.WtsPort + " Socketfelkod: " + socketException.SocketErrorCode, socketException.Message + " SocketErrorCode: " + socketException.SocketErrorCode + " NativeErrorCode: " + socketException.NativeErrorCode);
                        } else {
                            throw new Exception("Kan inte ansluta till WTS-tjänsten. " + socketException.Message + " WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + " Adress: " + wtsAddress.ToString() + " Port: " + Properties.Settings.Default.WtsPort + " SocketErrorCode: " + socketException.SocketErrorCode + " NativeErrorCode: " + socketException.NativeErrorCode, socketException);
                        }
                    }
                    // The answer decides what happens next: a positive number is the engine port;
                    // 0 means try again; -1 and any other value end the call with a Fault.
                    if (port > 0) return port;
                    switch (port) {
                    case 0:
                        // Example: if every answer is 0, attempts 1 to 9 each wait 300 ms, and
                        // attempt 10 throws. That is at most 10 connections and about 2.7 s of
                        // sleep.
                        if ((int) HttpContext.Current.Items["WtsTries"] >= 10) {
                            throw new Fault("WTS-tjänsten är tillfälligt inte nåbar. Var vänlig försök igen. (WTS-felkod: 0)", exceptionInfo);
                        }
                        break;
                    case -1:
                        throw new Fault("Felaktigt företagsnummer i URL:en. (WTS-felkod: -1). Alternativ felorsak: Företaget har inga aktiverade webservice-motorer i WTS, se företagsinställningar i Quaderio.", exceptionInfo);
                    default:
                        throw new Fault("WTS-tjänsten returnerade felkod " + port + ". " + exceptionInfo);
                    }
                    // Reached only for answer 0 below the try limit, after the connection of this
                    // attempt has been disposed.
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>Skickar headern med option och innehållet till företagets motor och kopierar motorns svar efter dess header till output.</summary>
        protected void CallEngine(HttpRequest request, char option, Stream content, Stream output) {
            IPAddress wtsAddress = this.GetWtsAddress();
            int port = this.GetEnginePort(wtsAddress);
            // Försök ansluta till motorn:
            using (var tcpClient = new TcpClient(wtsAddress.AddressFamily)) { // Connection is closed by the using clause.
                tcpClient.Connect(wtsAddress, port);
                using (var tcpStream = tcpClient.GetStream()) {
                    // ISO-8859-1 maps each char below 256 to one byte, so the header's marker char
                    // and padded fields take exactly one byte per character.
                    using (var tcpWriter = new StreamWriter(tcpStream, Encoding.GetEncoding("iso-8859-1"))) {
                        int length;
                        switch (request.ContentEncoding.BodyName) {
                        // One marker byte tells the engine how the request body is encoded. Any
                        // other request encoding is refused before anything more is sent.
                        case "iso-8859-1": tcpWriter.Write((char)128); break;
                        case "utf-8": tcpWriter.Write((char)129); break;
                        case "utf-16": tcpWriter.Write((char)132); break;
                        default:
                            throw new Fault("Teckenkodningen " + request.ContentEncoding.BodyName + " stöds inte. Använd iso-8859-1, utf-8 eller utf-16.");
                        }

                        // The header is 1 marker byte plus 7 length digits (8), 1 option byte, 25
                        // bytes of client IP and 150 bytes of URL, so 184 bytes. The length counts
                        // these plus the body. Example: a 1000-byte body gives 1184, sent as
                        // "0001184".
                        length = 8 + 1 + 25 + 150 + (int) content.Length;
                        // Seven digits allow at most 9999999, so the body can be at most 9999815
                        // bytes.
                        if (length <= 9999999) {
                            tcpWriter.Write(length.ToString("0000000"));
                        } else {
                            throw new Fault("Anropets datamängd kan inte överstiga " + (9999999 - 8 - 1 - 25 - 150) + " bytes. Anropets datamängd är " + request.TotalBytes + " bytes.");
                        }

                        tcpWriter.Write(option); // Options
                        // Fields are padded with NUL to a fixed width and cut if longer, so each
                        // field is exactly 25 or 150 characters.
                        tcpWriter.Write(request.UserHostAddress.PadRight(25, '\0').Substring(0, 25)); // IP-address
                        tcpWriter.Write(request.Url.GetLeftPart(UriPartial.Path).PadRight(150, '\0').Substring(0, 150)); // Referrer URL
                        tcpWriter.Flush();

                        // Skriv anropet till motorn:
                        content.CopyTo(tcpStream);
                        // The body is copied as raw bytes after the header, unchanged and not
                        // re-encoded.
                        tcpStream.Flush();

                        // Läs svaret från motorn:
                        byte[] socketBuffer = new byte[8];
                        // The first 8 bytes of the reply are a header that is checked only for
                        // length and is not sent to the client; the rest of the stream is copied
                        // as it arrives.
                        int bytesRead = tcpStream.Read(socketBuffer, 0, 8);
                        if (bytesRead < 8) throw new Fault("WTS returnerade ofullständigt svar. (Returnerad headerlängd: " + bytesRead + " bytes)");

                        // Skicka tillbaka svaret till klienten:
                        tcpStream.CopyTo(output);
                    }
                }
            }
        }
    }
}
