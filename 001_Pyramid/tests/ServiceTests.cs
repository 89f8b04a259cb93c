/*
 * Calls a running Pyramid service over HTTP, at PYRAMID_URL or at a local default port. Call
 * returns the status, content type and body even for error statuses, and Post wraps a text in a
 * SOAP envelope encoded in a given charset. The tests cover SOAP answers and faults, the WSDL and
 * info pages, request logging read straight from the site's database under PYRAMID_SITE, the log
 * viewer's address check, and file fetching compared with the files under WTS_FILES.
 */
namespace Pyramid.Tests {
    using System;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Web;
    using Xunit;

    /// <summary>Anrop till tjänsten som host.sh test startar (PYRAMID_URL) med WTS-ersättningen: företag 1 finns, 2 är tillfälligt inte nåbart.</summary>
    public class ServiceTests {
        static readonly string Url = Environment.GetEnvironmentVariable("PYRAMID_URL") ?? "http://127.0.0.1:8190/";
        static readonly string Site = Environment.GetEnvironmentVariable("PYRAMID_SITE");

        static string Envelope(string text, string charset) {
            return "<?xml version=\"1.0\" encoding=\"" + charset + "\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><Hej xmlns=\"urn:test\">" + text + "</Hej></soap:Body></soap:Envelope>";
        }

        class Answer {
            public int Status;
            public string ContentType;
            public byte[] Body;

            public string Text {
                get {
                    // Decodes Body with the charset named after "charset=" in ContentType, or with
                    // UTF-8 when none is named. For "text/xml; charset=utf-16", i + 8 skips the
                    // eight characters of "charset=" and leaves "utf-16".
                    int i = this.ContentType.IndexOf("charset=");
                    return (i < 0 ? Encoding.UTF8 : Encoding.GetEncoding(this.ContentType.Substring(i + 8))).GetString(this.Body);
                }
            }
        }

        static Answer Call(string method, string path, string contentType = null, byte[] body = null, string userAgent = null) {
            var request = (HttpWebRequest) WebRequest.Create(Url + path);
            request.Method = method;
            request.UserAgent = userAgent;
            if (body != null) {
                request.ContentType = contentType;
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try {
                response = (HttpWebResponse) request.GetResponse();
            } catch (WebException ex) when (ex.Response != null) {
                response = (HttpWebResponse) ex.Response;
            }
            using (response)
            using (var memory = new MemoryStream()) {
                response.GetResponseStream().CopyTo(memory);
                return new Answer { Status = (int) response.StatusCode, ContentType = response.ContentType, Body = memory.ToArray() };
            }
        }

        static Answer Post(string path, string contentType, string charset, string text, string userAgent = null) {
            // The Content-Type charset, the XML declaration and the byte encoding all use the same
            // name, so with iso-8859-1 the letter Å travels as the single byte 0xC5.
            return Call("POST", path, contentType + "; charset=" + charset, Encoding.GetEncoding(charset).GetBytes(Envelope(text, charset)), userAgent);
        }

        [Theory]
        [InlineData("text/xml", "utf-8")]
        [InlineData("application/soap+xml", "iso-8859-1")]
        [InlineData("text/xml", "utf-16")]
        public void SoapCallReturnsEnginesAnswer(string contentType, string charset) {
            var answer = Post("1", contentType, charset, "Åsa");
            Assert.Equal(200, answer.Status);
            Assert.Equal(contentType + "; charset=" + charset, answer.ContentType);
            // Å checks that the text survives the round trip in each encoding, and the answer is
            // expected to hold the body element inside Response.
            Assert.Contains("<Response><Hej xmlns=\"urn:test\">Åsa</Hej></Response>", answer.Text);
        }

        [Fact]
        public void UnsupportedCharsetGetsFault() {
            var answer = Post("1", "text/xml", "utf-32", "Åsa");
            Assert.Equal(500, answer.Status);
            Assert.Contains("<faultstring>Teckenkodningen utf-32 stöds inte.", answer.Text);
        }

        [Fact]
        public void WsdlNamesTheCompanysAddress() {
            var answer = Call("GET", "1?wsdl");
            Assert.Equal(200, answer.Status);
            Assert.Contains("location=\"" + Url + "1\"", answer.Text);
        }

        [Fact]
        public void PagesShowWithoutCallAndNoCompanyGetsFault() {
            Assert.Contains("Detta är företagets webbtjänst", Call("GET", "1").Text);
            Assert.Contains("Ange företagsnumret sist i URL:en", Call("GET", "").Text);
            // An empty path names no company, so both a SOAP post and a WSDL request must get a
            // text/xml fault.
            foreach (var answer in new[] { Call("POST", "", "text/xml", new byte[0]), Call("GET", "?wsdl") }) {
                Assert.StartsWith("text/xml", answer.ContentType);
                Assert.Contains("<faultstring>Inget företagsnummer angivet.", answer.Text);
            }
        }

        [Theory]
        [InlineData("3", "WTS-felkod: -1")]
        [InlineData("2", "WTS-tjänsten är tillfälligt inte nåbar.")]
        public void WtsErrorGetsSoapFault(string company, string message) {
            var answer = Post(company, "text/xml", "utf-8", "Åsa");
            Assert.Equal(500, answer.Status);
            Assert.Contains("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault><faultcode>soap:Server</faultcode><faultstring>", answer.Text);
            Assert.Contains(message, answer.Text);
        }

        [Fact]
        public void PyramidCallerGetsSoap12FaultWithStatus200() {
            // With the user agent Pyramid, the same failing call must answer with status 200 and a
            // SOAP 1.2 envelope instead of 500.
            var answer = Post("3", "application/soap+xml", "utf-8", "Åsa", "Pyramid");
            Assert.Equal(200, answer.Status);
            Assert.Contains("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\">", answer.Text);
        }

        /// <summary>
        /// The trait marks a test meant for a run with WTS stopped; while WTS is up, no connect
        /// fault occurs.
        /// </summary>
        [Fact, Trait("Wts", "Stopped")]
        public void StoppedWtsGetsFault() {
            Assert.Contains("<faultstring>Kan inte ansluta till WTS-tjänsten.", Post("1", "text/xml", "utf-8", "Åsa").Text);
        }

        /// <summary>Anropar företag 1 och väntar in loggraden för anropet; returnerar dess id och texten.</summary>
        static long CallAndFindLogRow(out string text) {
            // A fresh GUID makes the request body unique, so matching the logged request bytes
            // finds only this call's row.
            text = Guid.NewGuid().ToString();
            Post("1", "text/xml", "utf-8", text);
            using (var connection = new SqlCeConnection(@"Data Source=" + Site + "/App_Data/log.sdf")) {
                connection.Open();
                using (var command = new SqlCeCommand("select id, companynumber, response from log where request = @request", connection)) {
                    command.Parameters.AddWithValue("@request", Encoding.UTF8.GetBytes(Envelope(text, "utf-8")));
                    // The row can appear after the answer arrives, so the query is retried every
                    // 100 ms. The 51st miss, after about five seconds of waiting, fails the test.
                    for (int tries = 0; ; tries++) {
                        using (var reader = command.ExecuteReader()) {
                            if (reader.Read()) {
                                Assert.Equal(1, Convert.ToInt32(reader[1]));
                                Assert.Contains(text, Encoding.UTF8.GetString((byte[]) reader[2]));
                                return Convert.ToInt64(reader[0]);
                            }
                        }
                        Assert.True(tries < 50, "Anropet loggades inte.");
                        Thread.Sleep(100);
                    }
                }
            }
        }

        [Fact]
        public void CallIsLoggedWithContent() {
            string text;
            Assert.True(CallAndFindLogRow(out text) > 0);
        }

        [Fact]
        public void LogShowsRequestAndResponseToAllowedAddresses() {
            string text;
            long id = CallAndFindLogRow(out text);
            Assert.Equal(Envelope(text, "utf-8"), Call("GET", "Log/Request?id=" + id).Text);
            Assert.Contains("<Response><Hej xmlns=\"urn:test\">" + text, Call("GET", "Log/Response?id=" + id).Text);
            Assert.Equal(404, Call("GET", "Log/Request?id=0").Status);
            var uri = new Uri(Url);
            using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0))) {
                client.Connect(uri.Host, uri.Port);
                var get = Encoding.ASCII.GetBytes("GET /Log/Request?id=" + id + " HTTP/1.0\r\nHost: " + uri.Authority + "\r\n\r\n");
                client.GetStream().Write(get, 0, get.Length);
                Assert.StartsWith("HTTP/1.1 403", new StreamReader(client.GetStream()).ReadLine());
            }
        }

        [Fact]
        public void FileIsFetchedFromWts() {
            var answer = Call("GET", "1/file?name=a.pdf");
            Assert.Equal("application/pdf", answer.ContentType);
            // The body must equal the file byte for byte, and an unknown name must end in the
            // incomplete-answer fault instead.
            Assert.Equal(File.ReadAllBytes(Environment.GetEnvironmentVariable("WTS_FILES") + "/a.pdf"), answer.Body);
            Assert.Contains("WTS returnerade ofullständigt svar.", Call("GET", "1/file?name=saknas.pdf").Text);
        }

        [Fact]
        public void FileTransferTurnedOffGetsFault() {
            // Runs the handler in process on a hand-built HttpContext. It passes only where
            // AllowFileTransfer is false in this process's settings, as its default is, while the
            // running service needs it on for FileIsFetchedFromWts.
            var context = new HttpContext(new HttpRequest("", Url + "1/file", "name=a.pdf"), new HttpResponse(TextWriter.Null));
            var fault = Assert.Throws<Fault>(() => new FileService(1).ProcessRequest(context));
            Assert.Equal("Filhämtning är inte aktiverad för webbtjänsten.", fault.Message);
        }
    }
}
