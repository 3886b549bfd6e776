// Stand-in for SQL Server: an ADO.NET provider (factory, connection, command, data adapter)
// over SQLite through Mono.Data.Sqlite. Every command's T-SQL is turned into SQLite's dialect
// by TSql and run by SQLite; nothing is answered here.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();
        public override DbConnection CreateConnection() { return new StandInConnection(); }
        public override DbCommand CreateCommand() { return new StandInCommand(); }
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
    }

    public sealed class StandInDataAdapter : DbDataAdapter
    {
    }

    public sealed class StandInConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        internal readonly HashSet<string> Schemas = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { "dbo" };

        static StandInConnection()
        {
            SqliteFunction.RegisterFunction(typeof(DateDiff));
            SqliteFunction.RegisterFunction(typeof(Month));
            SqliteFunction.RegisterFunction(typeof(Day));
            SqliteFunction.RegisterFunction(typeof(Year));
        }

        public override string ConnectionString { get { return Inner.ConnectionString; } set { Inner.ConnectionString = value; } }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Close() { Inner.Close(); }

        /// <summary>
        /// Unlike SqlConnection.Open, which only opens the connection, this also creates the
        /// sys_schemas and sys_procs tables when they are missing and loads the recorded schema
        /// names into Schemas.
        /// </summary>
        public override void Open()
        {
            Inner.Open();
            using (SqliteCommand cmd = Inner.CreateCommand())
            {
                cmd.CommandText = "create table if not exists sys_schemas(name text primary key collate nocase);" +
                    "create table if not exists sys_procs(name text primary key collate nocase, params text, body text);" +
                    "select name from sys_schemas";
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read()) Schemas.Add(rd.GetString(0));
                }
            }
        }

        /// <summary>
        /// The isolation level is ignored and a default SQLite transaction is begun; SqlConnection
        /// applies the requested level.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(); }
        protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private StandInConnection conn;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }
        public override void Cancel() { inner.Cancel(); }
        /// <summary>
        /// Does nothing here, unlike SqlCommand.Prepare, which prepares the statement on the
        /// server.
        /// </summary>
        public override void Prepare() { }

        protected override DbConnection DbConnection
        {
            get { return conn; }
            set { conn = (StandInConnection)value; inner.Connection = conn == null ? null : conn.Inner; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return inner.Transaction; }
            set { inner.Transaction = (SqliteTransaction)value; }
        }

        private SqliteCommand Translated()
        {
            inner.CommandText = TSql.Translate(CommandText, conn);
            return inner;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Translated().ExecuteReader(behavior); }
        public override int ExecuteNonQuery() { return Translated().ExecuteNonQuery(); }
        public override object ExecuteScalar() { return Translated().ExecuteScalar(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
