// Stand-in for the Jet OLE DB provider behind System.Data.OleDb, which Mono does not
// implement: runs the program's own SQL on the SQLite file that Data Source names.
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

        public int Fill(DataSet dataSet, string srcTable) { return adapter.Fill(dataSet, srcTable); }
        public void Dispose() { adapter.Dispose(); }
    }

    public sealed class OleDbCommand : IDisposable
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string cmdText, OleDbConnection connection) { command = new SqliteCommand(cmdText, connection.Connection); }

        public CommandType CommandType { get { return command.CommandType; } set { command.CommandType = value; } }
        public SqliteParameterCollection Parameters { get { return command.Parameters; } }
        public int ExecuteNonQuery() { return command.ExecuteNonQuery(); }
        public void Dispose() { command.Dispose(); }
    }
}
