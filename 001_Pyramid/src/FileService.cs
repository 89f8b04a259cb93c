/*
 * Streams a named file from the company's WTS engine as an HTTP response, refusing unless the
 * AllowFileTransfer setting is on. The name from the query string picks the response content type
 * and is sent as the body of the engine call.
 */
namespace Pyramid {
    using System.IO;
    using System.Web;

    /// <summary>Hämtar en fil, t.ex. en faktura-pdf, från företagets motor i WTS.</summary>
    internal class FileService : WtsClient, IHttpHandler {
        public FileService(int companyNumber) : base(companyNumber) { }

        public bool IsReusable {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context) {
            if (!Properties.Settings.Default.AllowFileTransfer) throw new Fault("Filhämtning är inte aktiverad för webbtjänsten.");
            var request = context.Request;
            string name = request.QueryString["name"] ?? "";
            context.Response.ContentType = MimeMapping.GetMimeMapping(name);
            this.CallEngine(request, 'f', new MemoryStream(request.ContentEncoding.GetBytes(name)), context.Response.OutputStream);
        }
    }
}
