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

        /// <summary>
        /// Each instance is bound to one company number and is created per request by the route
        /// handler.
        /// </summary>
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
            // The charset follows the request's encoding, so utf-8 in gives charset=utf-8 out.
            response.Charset = response.ContentEncoding.BodyName;
            response.ContentType = "text/xml"; // Inget annat varianter ska väl förekomma än text/xml, men det kan väl inte skada om vi fungerar som om SOAP 1.2? Behöver inte vara något problem.
            // ErrorCatcher reads this content type, so SOAP 1.2 callers get SOAP 1.2 faults.
            if (request.ContentType.StartsWith("application/soap+xml")) response.ContentType = "application/soap+xml";

            // 'l' is sent for ?wsdl requests and 'w' for everything else. It fills the one-byte
            // option field of the engine header.
            this.CallEngine(request, request.Url.Query.ToLower() == "?wsdl" ? 'l' : 'w', request.InputStream, response.OutputStream);
        }
    }
}
