/*
 * An exception type that carries a client-facing message and an optional detail text, and can
 * write itself as a response. Some faults are built with a fixed message from WtsClient, NoCompany
 * and others. Others wrap an arbitrary exception, and then socket or SQL CE error codes found
 * anywhere in its inner chain are added to the message. ErrorCatcher and NoCompany call
 * WriteToResponse to render the fault. It supports SOAP 1.1, SOAP 1.2, plain text or HTML, chosen
 * by content type.
 */
namespace Pyramid {
    using System;

    public class Fault : System.Exception {
        public string Detail { get; private set; }

        public Fault(string message, string detail = null) : base(message) {
            this.Detail = detail;
        }

        /// <summary>Skapar ett detaljerat felmeddelande från undantaget. Innehåller i normalfalls stack trace.</summary>
        public Fault(Exception ex) : base(GetMessage(ex)) {
            // The full ToString of the wrapped exception, including inner exceptions and stack
            // traces, becomes the detail shown to the client.
            this.Detail = ex.ToString();
        }

        /// <summary>Skapa ett felmeddelande från ett undantag, kollar efter botten-undantaget för specialfall.</summary>
        static string GetMessage(Exception ex) {
            // SocketException is checked before SqlCeException, so when both appear in the chain
            // only the socket codes are added. Example: a plain Exception wrapping a
            // SocketException yields the outer message followed by " SocketErrorCode: ...,
            // NativeErrorCode: ...".
            System.Net.Sockets.SocketException socketException;
            System.Data.SqlServerCe.SqlCeException sqlException;
            if (ContainsException(ex, out socketException)) {
                return ex.Message + " SocketErrorCode: " + socketException.SocketErrorCode + ", NativeErrorCode: " + socketException.NativeErrorCode;
            } else if (ContainsException(ex, out sqlException)) {
                return ex.Message + " SQL CE NativeError: " + sqlException.NativeError;
            } else {
                return ex.Message;
            }
        }

        /// <summary>
        /// Walks from root through InnerException and returns the first, outermost exception of
        /// type T. When none matches, found is null and the result is false.
        /// </summary>
        static bool ContainsException<T>(Exception root, out T found) where T : class {
            for (var ex = root; ex != null; ex = ex.InnerException) {
                if (ex is T) {
                    found = ex as T;
                    return true;
                }
            }
            found = null;
            return false;
        }

        public void WriteToResponse(System.IO.TextWriter output, string contentType) {
            // Matching ignores case, so "Text/XML" selects the same branch as "text/xml".
            switch (contentType.ToLower()) {
            case "text/xml": {
                // Returnera felsvaret som SOAP-fault (det korrekta sättet).
                    using (var writer = System.Xml.XmlWriter.Create(output)) {
                        // SOAP 1.1 shape: the faultcode, faultstring and detail children are
                        // written without a namespace. The open Envelope, Body and Fault elements
                        // are closed when the XmlWriter is disposed at the end of the using block.
                        string xmlNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
                        writer.WriteStartElement("soap", "Envelope", xmlNamespace);
                        writer.WriteStartElement("Body", xmlNamespace);
                        writer.WriteStartElement("Fault", xmlNamespace);
                        writer.WriteElementString("faultcode", "soap:Server");
                        writer.WriteElementString("faultstring", this.Message);
                        // A fault without detail produces no detail element at all, rather than an
                        // empty one.
                        if (this.Detail != null) writer.WriteElementString("detail", this.Detail);
                    }
                }
                break;
            case "application/soap+xml": {
                // Returnera felsvaret som SOAP 1.2-fault (det korrekta sättet).
                    using (var writer = System.Xml.XmlWriter.Create(output)) {
                        // SOAP 1.2 shape: the code is nested as Code/Value, and the message as
                        // Reason/Text, with xml:lang set to sv because the messages are Swedish.
                        string xmlNamespace = "http://www.w3.org/2003/05/soap-envelope";
                        writer.WriteStartElement("soap", "Envelope", xmlNamespace);
                        writer.WriteStartElement("Body", xmlNamespace);
                        writer.WriteStartElement("Fault", xmlNamespace);
                        writer.WriteStartElement("Code", xmlNamespace);
                        writer.WriteElementString("Value", xmlNamespace, "soap:Server");
                        writer.WriteEndElement();
                        writer.WriteStartElement("Reason", xmlNamespace);
                        writer.WriteStartElement("Text", xmlNamespace);
                        writer.WriteAttributeString("xml", "lang", "http://www.w3.org/XML/1998/namespace", "sv");
                        writer.WriteValue(this.Message);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        if (this.Detail != null) writer.WriteElementString("Detail", xmlNamespace, this.Detail);
                    }
                }
                break;
            case "text/plain": {
                    // Plain text is the message, then a blank line and the detail when there is
                    // one.
                    using (output) {
                        output.WriteLine(this.Message);
                        if (this.Detail != null) {
                                output.WriteLine();
                                output.WriteLine(this.Detail);
                        }
                    }
                }
                break;
            case "text/html": {
                    // Returnera felsvaret som HTML.
                    using (var writer = new System.Web.UI.HtmlTextWriter(output)) {
                        writer.WriteFullBeginTag("html");
                        writer.WriteFullBeginTag("title");
                        // WriteEncodedText HTML-encodes the message and detail, so angle brackets
                        // in stack traces or messages appear as text.
                        writer.WriteEncodedText(this.Message);
                        writer.WriteEndTag("title");
                        writer.WriteFullBeginTag("body");
                        writer.WriteEncodedText(this.Message);
                        if (this.Detail != null) {
                            writer.WriteBreak();
                            writer.WriteBreak();
                            writer.WriteEncodedText(this.Detail);
                        }
                        writer.WriteEndTag("body");
                        writer.WriteEndTag("html");
                    }
                }
                break;
            default:
                // Only reached by callers that pass a type other than the four handled here.
                // ErrorCatcher maps every type onto one of these four first.
                throw new Exception("Oväntad ContentType: " + contentType); // Systemfel om denna procedur kallas med felaktigt ContentType.
            }
        }
    }
}
