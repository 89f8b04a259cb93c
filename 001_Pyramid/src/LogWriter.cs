/*
 * Times each request to the web service and, after it has finished, adds a row about it to a SQL
 * CE log table. BeginRequest starts a Stopwatch and keeps it in Context.Items. It can also install
 * a ResponseRecorder as the response filter. LogRequest reads those items, plus the CompanyNumber
 * set by the route handlers and the WtsTries set by WtsClient, and inserts the row. It creates the
 * database and the table the first time. Whether anything happens depends on LogSettings.Default
 * at each of the two events.
 */
namespace Pyramid {
    using System;
    using System.Web;

    /// <summary>Skriver loggen med SQL CE-databasen.</summary>
    public class LogWriter : IHttpModule {
        public void Init(HttpApplication application) {
            application.BeginRequest += BeginRequest;
            application.LogRequest += LogRequest;
        }

        public void Dispose() {
            // Empty.
        }

        /// <summary>
        /// Same request test as RouteToWebService.Match: a POST, or a GET with exactly "?wsdl" as
        /// the query in any case. Plain page views are not logged.
        /// </summary>
        private bool ShouldLog(HttpContext context) {
            return LogSettings.Default.EnableLogging
                && ( context.Request.HttpMethod == "POST" || context.Request.Url.Query.ToLower() == "?wsdl" );
        }

        private void BeginRequest(object sender, EventArgs e) {
            var app = (HttpApplication) sender;
            if (ShouldLog(app.Context)) {
                var stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                // Kept in Context.Items because the module instance and the request state meet
                // again only in LogRequest, at the end of the pipeline.
                app.Context.Items["Stopwatch"] = stopwatch;
                // Spela in svaret:
                if (LogSettings.Default.AlsoLogRequestAndResponseContent) {
                    // The recorder must be in place before the handler writes output; otherwise
                    // the response bytes would not be captured.
                    app.Context.Items["ResponseRecorder"] = new ResponseRecorder(app.Response);
                }
            }
        }

        /// <summary>Logger anropet.</summary>
        public void LogRequest(object sender, EventArgs e) {
            var app = (HttpApplication) sender;
            // CompanyNumber is set only when a route handler for a numeric company ran, and
            // Stopwatch only when BeginRequest saw logging enabled. Without both, there is nothing
            // to log.
            if (!ShouldLog(app.Context) || app.Context.Items["CompanyNumber"] == null || app.Context.Items["Stopwatch"] == null) {
                return; // Felaktig URL till webservice?
            }
            var companyNumber = (int)app.Context.Items["CompanyNumber"];
            ((System.Diagnostics.Stopwatch) app.Context.Items["Stopwatch"]).Stop();
            // Elapsed time from BeginRequest to the log stage, truncated to whole milliseconds.
            var milliseconds = (int) ((System.Diagnostics.Stopwatch) app.Context.Items["Stopwatch"]).ElapsedMilliseconds;
            // WtsTries is missing when the request never reached GetEnginePort, for example when
            // the DNS lookup failed; the row then records 0.
            var wtsTries = (int) (app.Context.Items["WtsTries"] ?? 0);
            using (var connection = new System.Data.SqlServerCe.SqlCeConnection(Pyramid.Properties.Settings.Default.ConnectionString)) {
                try {
                    connection.Open();
                } catch (System.Data.SqlServerCe.SqlCeException ex) {
                    if (ex.NativeError != 25046) throw; // Databasen finns inte.
                    // On the first log attempt the database file is created. The log table is then
                    // added on that same open connection before the insert below.
                    using (var engine = new System.Data.SqlServerCe.SqlCeEngine(connection.ConnectionString)) {
                        engine.CreateDatabase();
                    }
                    connection.Open();
                    using (var command = new System.Data.SqlServerCe.SqlCeCommand(
                            "create table log (id int identity primary key, timestamp datetime, companynumber int, milliseconds int, wtstries int, contenttype ntext, charset ntext, request image, response image)"
                        , connection)) {
                        command.ExecuteNonQuery();
                    }
                }
                using (var command = new System.Data.SqlServerCe.SqlCeCommand(
                        "insert into log(timestamp, companynumber, milliseconds, wtstries, contenttype, charset) values (@timestamp, @companynumber, @milliseconds, @wtstries, @contenttype, @charset)"
                    , connection)) {
                    command.Parameters.AddWithValue("@timestamp", app.Context.Timestamp);
                    command.Parameters.AddWithValue("@companynumber", companyNumber);
                    command.Parameters.AddWithValue("@milliseconds", milliseconds);
                    command.Parameters.AddWithValue("@wtstries", wtsTries);
                    command.Parameters.AddWithValue("@contenttype", app.Response.ContentType);
                    command.Parameters.AddWithValue("@charset", app.Response.Charset);
                    // Content is stored only if the setting is still on and a recorder was
                    // installed at BeginRequest. The longer statement reuses the parameters
                    // already added and adds the two binary ones.
                    if (LogSettings.Default.AlsoLogRequestAndResponseContent && app.Context.Items["ResponseRecorder"] != null) {
                        command.CommandText = "insert into log(timestamp, companynumber, milliseconds, wtstries, contenttype, charset, request, response) values (@timestamp, @companynumber, @milliseconds, @wtstries, @contenttype, @charset, @request, @response)";
                        var requestContent = new byte[app.Request.InputStream.Length];
                        // The handler has already read the request body, so the stream is rewound
                        // before it is copied.
                        app.Request.InputStream.Seek(0, System.IO.SeekOrigin.Begin);
                        app.Request.InputStream.Read(requestContent, 0, requestContent.Length);
                        command.Parameters.AddWithValue("@request", requestContent);
                        command.Parameters.AddWithValue("@response", ((ResponseRecorder)app.Context.Items["ResponseRecorder"]).Recording);
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>En ström som spelar in allt som skickas till svarets utström.</summary>
        internal class ResponseRecorder : System.IO.Stream {
            /// <summary>Strömmen som vi sätter upp bevakningen runt.</summary>
            private System.IO.Stream output;

            /// <summary>
            /// ToArray returns a copy of everything recorded so far.
            /// </summary>
            public byte[] Recording {
                get { return this.recordingStream.ToArray(); }
            }

            /// <param name="response">Svaret vars utström ska spelas in.</param>
            public ResponseRecorder(HttpResponse response) {
                // The recorder wraps the current filter and then replaces it. Each write reaches
                // the memory copy and, through the old filter, the client.
                this.output = response.Filter;
                response.Filter = this;
            }

            /// <summary>Stänger inspelningen och den underliggande strömmen.</summary>
            public override void Close() {
                // Closing passes on to the wrapped filter, so the response's own output is closed
                // along with the recording.
                this.recordingStream.Close();
                this.output.Close();
                base.Close();
            }

            private System.IO.MemoryStream recordingStream = new System.IO.MemoryStream();

            /// <summary>
            /// Bytes go to the recording first and then to the wrapped stream, in the same order
            /// and amounts.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count) {
                this.recordingStream.Write(buffer, offset, count);
                this.output.Write(buffer, offset, count);
            }

            override public void Flush() {
                this.recordingStream.Flush();
                this.output.Flush();
            }

            override public bool CanRead {
                get { return false; }
            }

            override public bool CanSeek {
                get { return false; }
            }

            override public bool CanWrite {
                get { return true; }
            }

            /// <summary>
            /// The recorder only passes writes through. Reading, seeking and size queries are not
            /// supported.
            /// </summary>
            override public long Length {
                get { throw new NotSupportedException(); }
            }

            override public long Position {
                get {
                    throw new NotSupportedException();
                }
                set {
                    throw new NotSupportedException();
                }
            }

            override public int Read(byte[] buffer, int offset, int count) {
                throw new NotSupportedException();
            }

            override public long Seek(long offset, System.IO.SeekOrigin origin) {
                throw new NotSupportedException();
            }

            override public void SetLength(long value) {
                throw new NotSupportedException();
            }
        }
    }
}
