// Stand-in for Jet OLE DB, which Mono lacks: runs the program's SQL on the SQLite file Data Source names.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public OleDbConnection(string connectionString) { Connection = new SqliteConnection(connectionString); }

        public void Open() { Connection.Open(); }
        public void Close() { Connection.Close(); }
        public void Dispose() { Connection.Dispose(); }
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        private readonly SqliteDataAdapter adapter;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection connection) { adapter = new SqliteDataAdapter(selectCommandText, connection.Connection); }

        public void Fill(DataSet dataSet, string srcTable) { adapter.Fill(dataSet, srcTable); }
        public void Dispose() { adapter.Dispose(); }
    }

    public sealed class OleDbCommand : IDisposable
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection) { command = new SqliteCommand(cmdText, connection.Connection); }

        public CommandType CommandType { set { command.CommandType = value; } }
        public SqliteParameterCollection Parameters { get { return command.Parameters; } }
        /// <summary>
        /// ExecuteNonQuery returns nothing in this stub, unlike System.Data.OleDb, where it returns
        /// the number of rows affected.
        /// </summary>
        public void ExecuteNonQuery() { command.ExecuteNonQuery(); }
        public void Dispose() { command.Dispose(); }
    }
}
