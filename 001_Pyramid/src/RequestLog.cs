/*
 * Serves one stored body from the log table to clients whose address or host name is listed in
 * AllowAccessToLog. The id query parameter selects the row, and the row's saved content type and
 * charset are set on the response before its bytes are written. ResponseLog keeps the whole
 * handler and only swaps the selected column.
 */
namespace Pyramid {
    using System.Web;

    /// <summary>Visar anropet som loggats på raden ?id=N i loggdatabasen.</summary>
    public class RequestLog : IHttpHandler {
        /// <summary>Kolumnen i tabellen log som visas.</summary>
        protected virtual string Column {
            get { return "request"; }
        }

        public bool IsReusable {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context) {
            var allowed = Properties.Settings.Default.AllowAccessToLog;
            // A match on either the address or the host name is enough, and anyone else gets 403
            // with no body.
            if (!allowed.Contains(context.Request.UserHostAddress) && !allowed.Contains(context.Request.UserHostName)) {
                context.Response.StatusCode = 403;
                return;
            }
            using (var connection = new System.Data.SqlServerCe.SqlCeConnection(Properties.Settings.Default.ConnectionString)) {
                connection.Open();
                // Column is pasted into the SQL text, so overrides must return a plain column
                // name; only the id travels as a parameter.
                using (var command = new System.Data.SqlServerCe.SqlCeCommand("select contenttype, charset, " + this.Column + " from log where id = @id", connection)) {
                    command.Parameters.AddWithValue("@id", int.Parse(context.Request.QueryString["id"]));
                    using (var reader = command.ExecuteReader()) {
                        if (!reader.Read()) {
                            context.Response.StatusCode = 404;
                            return;
                        }
                        context.Response.ContentType = reader[0] as string;
                        context.Response.Charset = reader[1] as string;
                        var content = reader[2] as byte[];
                        if (content != null) context.Response.BinaryWrite(content);
                    }
                }
            }
        }
    }

    /// <summary>Visar svaret som loggats på raden ?id=N i loggdatabasen.</summary>
    public class ResponseLog : RequestLog {
        protected override string Column {
            get { return "response"; }
        }
    }
}
