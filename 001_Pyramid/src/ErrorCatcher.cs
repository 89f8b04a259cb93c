/*
 * Turns unhandled errors from requests served by a WtsClient handler into a fault response in the
 * format the request used. Init subscribes Error to the application's Error event. Error takes the
 * last server error and resets the response. It then picks a status code and a content type that
 * Fault.WriteToResponse accepts, and lets Fault write the body. Errors that are not a Fault are
 * also written to the Application event log. ClearError runs at the end, so the pipeline does not
 * go on to produce its own error output.
 */
namespace Pyramid {
    using System;
    using System.Web;

    public class ErrorCatcher : System.Web.IHttpModule {
        public void Init(HttpApplication application) {
            application.Error += Error;
        }

        public void Dispose() {
            // Empty.
        }

        /// <summary>
        /// Errors from any other handler, such as the aspx pages, are left to normal error
        /// handling.
        /// </summary>
        private bool ShouldHandleError(HttpContext context) {
            return context.Handler is WtsClient;
        }

        private class DoNothing : System.Web.IHttpHandler {
            public bool IsReusable {
                get { return true; }
            }

            public void ProcessRequest(HttpContext context) {
                // Empty.
            }
        }

        /// <summary>Tar emot ett fel som ska returneras till klienten med formatet som angivet i ContentType.</summary>
        private void Error(object sender, EventArgs e) {
            var app = (HttpApplication) sender;
            try {
                if (!ShouldHandleError(app.Context)) return;
                Exception ex = app.Server.GetLastError();
                // A Fault is an expected, described error and is only reported to the client; any
                // other exception is logged first and wrapped in a Fault further down.
                if (!(ex is Pyramid.Fault)) {
                    // Logga det oförväntade felet i händelseloggen.
                    try {
                        // Any failure while logging is swallowed, so a logging problem never
                        // replaces the fault response.
                        using (var log = new System.Diagnostics.EventLog("Application")) {
                            log.Source = "Pyramid";
                            log.WriteEntry("Ett fel inträffade i Pyramid Web Service.\n\n" + ex.Message + "\n\n" + ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                        }
                    } catch (Exception) { }

                    // If remapping is not possible at this point, the InvalidOperationException is
                    // ignored and the fault is still written.
                    try { app.Context.RemapHandler(new DoNothing()); } catch (InvalidOperationException) { }
                }
                // Nollställ svaret:
                app.Response.Clear();
                app.Response.ContentEncoding = app.Request.ContentEncoding;
                // Example: a user agent of "Pyramid client" gets 200, while a missing user agent
                // becomes "" and gets 500.
                app.Response.StatusCode = (app.Request.UserAgent ?? "").StartsWith("Pyramid") ? 200 : 500; // Returnera 200 om anropsprogrammet är Pyramid.
                // WebService.ProcessRequest normally has set text/xml or application/soap+xml
                // already. Any other unknown type falls back to text/plain, so WriteToResponse
                // never reaches its throwing default case.
                switch (app.Response.ContentType) {
                case null:
                case "":
                    app.Response.ContentType = "text/xml";
                    break;
                case "text/xml":
                case "application/soap+xml":
                case "text/html":
                case "text/plain":
                    break;
                default:
                    app.Response.ContentType = "text/plain";
                    break;
                }
                // Skriv felmeddelandet:
                ((ex as Pyramid.Fault) ?? new Pyramid.Fault(ex)).WriteToResponse(app.Response.Output, app.Response.ContentType);
            } catch (Exception ex) {
                // Fallback if building the fault itself failed: plain text holding both the
                // original error and the new one.
                app.Response.Clear();
                app.Response.ContentType = "text/plain";
                app.Response.Write("Ett fel inträffade.\r\n" + app.Server.GetLastError().ToString() + "\r\n\r\nNär detta fel behandlades uppstod ett nytt fel:\r\n" + ex.ToString());
            }
            app.Server.ClearError();
        }
    }
}
