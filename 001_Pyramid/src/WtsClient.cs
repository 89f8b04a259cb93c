namespace Pyramid {
    using System;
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
            IPAddress[] wtsAddresses = Dns.GetHostAddresses(Properties.Settings.Default.WtsHostNameOrAddress);
            if (wtsAddresses.Length == 0) throw new Fault("Ingen giltig IP-address för WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + ". DNS returnerade en tom lista.");
            IPAddress wtsAddress = wtsAddresses[0];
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
            HttpContext.Current.Items["WtsTries"] = 0;
            for (;;) {
                HttpContext.Current.Items["WtsTries"] = (int) HttpContext.Current.Items["WtsTries"] + 1;
                string exceptionInfo = "WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + " Port: " + Properties.Settings.Default.WtsPort;
                using (var tcpClient = new TcpClient(wtsAddress.AddressFamily)) { // Connection is closed by the using clause.
                    int port = -1;
                    try {
                        tcpClient.Connect(wtsAddress, Properties.Settings.Default.WtsPort);
                        using (NetworkStream tcpStream = tcpClient.GetStream()) {
                            byte[] sendBuffer = Encoding.ASCII.GetBytes("" + companyNumber + "\0");
                            tcpStream.Write(sendBuffer, 0, sendBuffer.Length);
                            tcpStream.Flush();
                            byte[] receiveBuffer = new byte[100];
                            int receivedByteCount = tcpStream.Read(receiveBuffer, 0, receiveBuffer.Length);
                            if (receivedByteCount == 0) throw new Fault("Tomt svar från WTS-tjänsten när WTS-tjänsten skulle returnera portnr.", exceptionInfo);
                            if (!Int32.TryParse(Encoding.ASCII.GetString(receiveBuffer, 0, receivedByteCount), out port)) throw new Fault("WTS-tjänsten returnerade icke-numeriskt svar när WTS-tjänsten skulle returnera portnr: '" + Encoding.ASCII.GetString(receiveBuffer, 0, receivedByteCount) + "' (" + receivedByteCount + " bytes)");
                        }
                    } catch (SocketException socketException) {
                        if (socketException.SocketErrorCode == System.Net.Sockets.SocketError.ConnectionRefused) {
                            throw new Fault("Kan inte ansluta till WTS-tjänsten. Är WTS-tjänsten avstängd? WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + " Adress: " + wtsAddress.ToString() + " Port: " + Properties.Settings.Default.WtsPort + " Socketfelkod: " + socketException.SocketErrorCode, socketException.Message + " SocketErrorCode: " + socketException.SocketErrorCode + " NativeErrorCode: " + socketException.NativeErrorCode);
                        } else {
                            throw new Exception("Kan inte ansluta till WTS-tjänsten. " + socketException.Message + " WTS-dator: " + Properties.Settings.Default.WtsHostNameOrAddress + " Adress: " + wtsAddress.ToString() + " Port: " + Properties.Settings.Default.WtsPort + " SocketErrorCode: " + socketException.SocketErrorCode + " NativeErrorCode: " + socketException.NativeErrorCode, socketException);
                        }
                    }
                    if (port > 0) return port;
                    switch (port) {
                    case 0:
                        if ((int) HttpContext.Current.Items["WtsTries"] >= 10) {
                            throw new Fault("WTS-tjänsten är tillfälligt inte nåbar. Var vänlig försök igen. (WTS-felkod: 0)", exceptionInfo);
                        }
                        break;
                    case -1:
                        throw new Fault("Felaktigt företagsnummer i URL:en. (WTS-felkod: -1). Alternativ felorsak: Företaget har inga aktiverade webservice-motorer i WTS, se företagsinställningar i Quaderio.", exceptionInfo);
                    default:
                        throw new Fault("WTS-tjänsten returnerade felkod " + port + ". " + exceptionInfo);
                    }
                    Thread.Sleep(300);
                }
            }
        }
    }
}
