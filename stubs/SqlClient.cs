// Replacement for SQL Server and its client, System.Data.SqlClient, over SQLite (Microsoft.Data.Sqlite).
// Only the members the library calls. It answers the library's SQL, which stays as written, as SQL Server does:
// SELECT TOP n, GETDATE(), SCOPE_IDENTITY(), an INSERT ... VALUES(...) batch followed by a SELECT with no ";",
// INT read back as Int32 and FLOAT as Double. The connection string is SQLite's ("Data Source=<database file>").
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        public SqlConnection(string connectionString) { Inner = new SqliteConnection(connectionString); }

        internal SqliteConnection Inner { get; private set; }

        public void Open()
        {
            Inner.Open();
            Inner.CreateFunction("GETDATE", () => DateTime.Now);
        }

        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
        public SqlTransaction BeginTransaction() { return new SqlTransaction(Inner.BeginTransaction()); }
    }

    public sealed class SqlTransaction
    {
        internal SqlTransaction(SqliteTransaction inner) { Inner = inner; }

        internal SqliteTransaction Inner { get; private set; }

        public void Commit() { Inner.Commit(); }
    }

    public sealed class SqlParameterCollection
    {
        internal List<KeyValuePair<string, object>> Items { get; } = new List<KeyValuePair<string, object>>();

        public void AddWithValue(string parameterName, object value) { Items.Add(new KeyValuePair<string, object>(parameterName, value)); }
        public void Clear() { Items.Clear(); }
    }

    public sealed class SqlCommand
    {
        private readonly SqlTransaction m_Transaction;

        public SqlCommand() { }
        public SqlCommand(string cmdText, SqlConnection connection) { CommandText = cmdText; Connection = connection; }
        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction) : this(cmdText, connection)
        {
            m_Transaction = transaction;
        }

        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery() { return Create().ExecuteNonQuery(); }
        /// <summary>
        /// When the query returns no rows, this stub gives DBNull.Value, where SqlClient's
        /// ExecuteScalar returns null.
        /// </summary>
        public object ExecuteScalar() { return SqlDataReader.FromSqlite(Create().ExecuteScalar()); }
        public SqlDataReader ExecuteReader() { return new SqlDataReader(Create().ExecuteReader()); }

        internal SqliteCommand Create()
        {
            SqliteCommand cmd = Connection.Inner.CreateCommand();
            cmd.Transaction = m_Transaction == null ? null : m_Transaction.Inner;
            cmd.CommandText = Translate(CommandText);
            // A null value is sent as DBNull, so SQLite binds NULL. SqlClient instead treats a
            // parameter whose Value is null as not supplied, and the command fails.
            foreach (KeyValuePair<string, object> p in Parameters.Items) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            return cmd;
        }

        /// <summary>The T-SQL forms SQLite writes otherwise: a statement after VALUES(...) with no ";", SCOPE_IDENTITY(), and TOP n.</summary>
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(\bVALUES\s*\(.*\))\s+(?=SELECT\b)", "$1; ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success) sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            return sql;
        }
    }

    public sealed class SqlDataReader
    {
        private readonly SqliteDataReader m_Reader;

        internal SqlDataReader(SqliteDataReader reader) { m_Reader = reader; }

        public object this[string name] { get { return GetValue(m_Reader.GetOrdinal(name)); } }

        public bool Read() { return m_Reader.Read(); }
        public void Close() { m_Reader.Close(); }
        /// <summary>
        /// Converts whatever value the column holds, so a text or real column also reads as Int32.
        /// SqlClient's GetInt32 throws InvalidCastException for a column that is not int.
        /// </summary>
        public int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
        public double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }

        internal int FieldCount { get { return m_Reader.FieldCount; } }
        internal string GetName(int i) { return m_Reader.GetName(i); }
        internal object GetValue(int i) { return FromSqlite(m_Reader.GetValue(i)); }

        /// <summary>The .NET type SQL Server gives a column of this declared type.</summary>
        internal Type GetFieldType(int i)
        {
            string sType = m_Reader.GetDataTypeName(i).ToUpperInvariant();
            if (sType.Contains("INT")) return typeof(int);
            if (sType.Contains("FLOA") || sType.Contains("REAL") || sType.Contains("DOUB")) return typeof(double);
            return typeof(string);
        }

        /// <summary>SQLite's 64-bit integers come back as Int32, as SQL Server's INT does.</summary>
        internal static object FromSqlite(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue) return (int)(long)value;
            return value ?? DBNull.Value;
        }
    }

    public sealed class SqlDataAdapter
    {
        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        public SqlCommand SelectCommand { get; set; }

        /// <summary>Appends the rows, Unchanged, to the table; a table with no columns gets the query's.</summary>
        public int Fill(DataTable dataTable)
        {
            SqlDataReader reader = SelectCommand.ExecuteReader();
            try
            {
                // Columns are added only to a table that has none. SqlClient's Fill, with its
                // default MissingSchemaAction.Add, also adds any of the query's columns an
                // existing table lacks.
                if (dataTable.Columns.Count == 0)
                    for (int i = 0; i < reader.FieldCount; i++) dataTable.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                int nRows = 0;
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++) values[i] = reader.GetValue(i);
                    dataTable.LoadDataRow(values, true);
                    nRows++;
                }
                return nRows;
            }
            finally { reader.Close(); }
        }
    }
}
