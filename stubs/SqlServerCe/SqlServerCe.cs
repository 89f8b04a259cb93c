// Ersättning för SQL Server Compact (System.Data.SqlServerCe), som saknas utanför Windows.
// Bara de medlemmar som Pyramid anropar; arbetet görs av Mono.Data.Sqlite i en SQLite-fil.
namespace System.Data.SqlServerCe {
    using System.Data.Common;
    using System.IO;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    public class SqlCeConnection : IDisposable {
        internal SqliteConnection connection;

        public string ConnectionString { get; private set; }

        public SqlCeConnection(string connectionString) {
            this.ConnectionString = connectionString;
        }

        /// <summary>Databasfilen som "Data Source" anger, med |DataDirectory| utbytt.</summary>
        internal static string GetPath(string connectionString) {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var dataDirectory = (string) AppDomain.CurrentDomain.GetData("DataDirectory") ?? "";
            return ((string) builder["Data Source"]).Replace("|DataDirectory|", dataDirectory + "/").Replace('\\', '/');
        }

        public void Open() {
            string path = GetPath(this.ConnectionString);
            if (!File.Exists(path)) throw new SqlCeException(25046, "The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]");
            this.connection = new SqliteConnection("Data Source=" + path);
            this.connection.Open();
        }

        public void Dispose() {
            if (this.connection != null) this.connection.Dispose();
        }
    }

    public class SqlCeEngine : IDisposable {
        private string connectionString;

        public SqlCeEngine(string connectionString) {
            this.connectionString = connectionString;
        }

        public void CreateDatabase() {
            SqliteConnection.CreateFile(SqlCeConnection.GetPath(this.connectionString));
        }

        public void Dispose() {
            // Empty.
        }
    }

    public class SqlCeCommand : IDisposable {
        private SqliteCommand command;

        /// <summary>
        /// This stub takes the Sqlite connection when the command is built, so the SqlCeConnection
        /// must already be open. SQL Server Compact's own command links to the connection and may
        /// be built before Open.
        /// </summary>
        public SqlCeCommand(string commandText, SqlCeConnection connection) {
            this.command = new SqliteCommand(connection.connection);
            this.CommandText = commandText;
        }

        /// <summary>SQL CE:s identity-kolumn blir SQLite:s egen form, så att raderna numreras.</summary>
        public string CommandText {
            get { return this.command.CommandText; }
            // Rewrites int identity to integer, which SQL Server Compact's own command does not do
            // to its text.
            set { this.command.CommandText = Regex.Replace(value, @"\bint identity\b", "integer", RegexOptions.IgnoreCase); }
        }

        public SqlCeParameterCollection Parameters {
            get { return new SqlCeParameterCollection { parameters = this.command.Parameters }; }
        }

        public int ExecuteNonQuery() {
            return this.command.ExecuteNonQuery();
        }

        public DbDataReader ExecuteReader() {
            return this.command.ExecuteReader();
        }

        public void Dispose() {
            this.command.Dispose();
        }
    }

    public class SqlCeParameterCollection {
        internal SqliteParameterCollection parameters;

        public void AddWithValue(string parameterName, object value) {
            this.parameters.AddWithValue(parameterName, value);
        }
    }

    public class SqlCeException : Exception {
        public int NativeError { get; private set; }

        internal SqlCeException(int nativeError, string message) : base(message) {
            this.NativeError = nativeError;
        }
    }
}
