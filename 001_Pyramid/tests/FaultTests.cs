/*
 * Tests Fault without a server. WriteToResponse must render a SOAP 1.1 or 1.2 fault according to
 * the content type, write plain text or HTML for text types, and throw for any other type. Message
 * must add the socket or SQL CE native error of an inner exception.
 */
namespace Pyramid.Tests {
    using System;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Net.Sockets;
    using System.Xml;
    using Xunit;

    public class FaultTests {
        [Theory]
        [InlineData("text/xml", "/s11:Envelope/s11:Body/s11:Fault/faultstring", "/s11:Envelope/s11:Body/s11:Fault/detail")]
        [InlineData("application/soap+xml", "/s12:Envelope/s12:Body/s12:Fault/s12:Reason/s12:Text", "/s12:Envelope/s12:Body/s12:Fault/s12:Detail")]
        public void WriteToResponseWritesSoapFault(string contentType, string messagePath, string detailPath) {
            var output = new StringWriter();
            new Fault("Fel", "Detalj").WriteToResponse(output, contentType);
            var document = new XmlDocument();
            // The output must be well-formed XML, and the XPath paths then look for the message
            // and detail where each SOAP version places them, for example Reason/Text and Detail
            // under SOAP 1.2.
            document.LoadXml(output.ToString());
            var namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("s11", "http://schemas.xmlsoap.org/soap/envelope/");
            namespaces.AddNamespace("s12", "http://www.w3.org/2003/05/soap-envelope");
            Assert.Equal("Fel", document.SelectSingleNode(messagePath, namespaces).InnerText);
            Assert.Equal("Detalj", document.SelectSingleNode(detailPath, namespaces).InnerText);
        }

        [Theory]
        [InlineData("text/plain", "A & B")]
        [InlineData("text/html", "<html><title>A &amp; B</title>")]
        public void WriteToResponseWritesText(string contentType, string expected) {
            var output = new StringWriter();
            // The ampersand tests escaping: plain text must keep it raw, while HTML must write it
            // as &amp; in the title.
            new Fault("A & B", "Detalj").WriteToResponse(output, contentType);
            Assert.StartsWith(expected, output.ToString());
            Assert.Contains("Detalj", output.ToString());
        }

        [Fact]
        public void WriteToResponseRefusesOtherContentType() {
            var exception = Assert.Throws<Exception>(() => new Fault("Fel").WriteToResponse(new StringWriter(), "application/json"));
            Assert.Equal("Oväntad ContentType: application/json", exception.Message);
        }

        [Fact]
        public void MessageTellsInnerSocketAndSqlCeErrors() {
            Assert.Equal("Yttre", new Fault(new Exception("Yttre")).Message);
            var socketFault = new Fault(new Exception("Yttre", new SocketException((int) SocketError.ConnectionRefused)));
            // 10061 is the Windows error number for a refused connection, which SocketException
            // reports as NativeErrorCode.
            Assert.Equal("Yttre SocketErrorCode: ConnectionRefused, NativeErrorCode: 10061", socketFault.Message);
            // Opening a database file that does not exist yields the SqlCeException whose native
            // error 25046 the message must carry.
            var sqlException = Assert.Throws<SqlCeException>(() => new SqlCeConnection(@"Data Source=/saknas/log.sdf").Open());
            Assert.Equal("Yttre SQL CE NativeError: 25046", new Fault(new Exception("Yttre", sqlException)).Message);
        }
    }
}
