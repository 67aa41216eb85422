// Stand-in for the Jet OLE DB provider behind System.Data.OleDb, which Mono does not implement.
// Compiled into LocationDB.dll off Windows (its types then win over the framework's of the same names).
// A location database (*.mdb) is a SQLite file here; Mono.Data.Sqlite does the work. What it keeps of
// Jet: Data Source is a Windows path whose file name is found regardless of case, and a missing file
// fails to open; "?" and "@name" placeholders bind by position; integers come back as Int32 (Jet's
// Long); "select top N ..." reads the first N rows. The database password is not used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		VarChar = 200,
	}

	public sealed class OleDbException : DbException
	{
		public OleDbException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	public sealed class OleDbConnection : DbConnection
	{
		private string connectionString = "";
		private string dataSource = "";
		internal SqliteConnection Inner;

		public override string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value ?? ""; }
		}

		public override string Database { get { return ""; } }
		public override string DataSource { get { return dataSource; } }
		/// <summary>
		/// The real class asks the provider for its version and throws InvalidOperationException
		/// while the connection is closed, while this stub always gives 4.0.
		/// </summary>
		public override string ServerVersion { get { return "4.0"; } }

		public override ConnectionState State
		{
			get { return Inner == null ? ConnectionState.Closed : Inner.State; }
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Calling Open on a connection that is already open replaces Inner with a second SQLite
		/// connection here, where the real class throws InvalidOperationException.
		/// </summary>
		public override void Open()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object source;
			string path = builder.TryGetValue("Data Source", out source) ? FindFile(source.ToString()) : null;
			if (path == null)
				throw new OleDbException("Could not find file '" + source + "'.", null);
			dataSource = path;
			Inner = new SqliteConnection("Data Source=" + path + ";FailIfMissing=True");
			try
			{
				Inner.Open();
			}
			catch (SqliteException exp)
			{
				Inner = null;
				throw new OleDbException(exp.Message, exp);
			}
		}

		/// <summary>
		/// The file named by a Windows path, its name matched regardless of case; null where there is none.
		/// </summary>
		private static string FindFile(string windowsPath)
		{
			string path = windowsPath.Replace('\\', Path.DirectorySeparatorChar);
			string folder = Path.GetDirectoryName(path);
			if (!Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder))
				if (string.Equals(Path.GetFileName(file), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
					return file;
			return null;
		}

		public override void Close()
		{
			if (Inner != null)
			{
				Inner.Dispose();
				Inner = null;
			}
		}

		public new OleDbTransaction BeginTransaction()
		{
			// On a closed connection Inner is null, so this throws NullReferenceException, where
			// the real class throws InvalidOperationException.
			return new OleDbTransaction(this, Inner.BeginTransaction());
		}

		/// <summary>
		/// The isolation level is ignored here, while the real class passes it to the provider.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return BeginTransaction();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OleDbCommand("", this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}

	public sealed class OleDbTransaction : DbTransaction
	{
		private readonly OleDbConnection connection;
		internal readonly SqliteTransaction Inner;

		internal OleDbTransaction(OleDbConnection connection, SqliteTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		protected override DbConnection DbConnection { get { return connection; } }
		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

		public override void Commit()
		{
			Inner.Commit();
		}

		public override void Rollback()
		{
			Inner.Rollback();
		}
	}

	public sealed class OleDbParameter : DbParameter
	{
		public OleDbParameter()
		{
		}

		public OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
		}

		public OleDbParameter(string name, OleDbType dataType, int size, string sourceColumn)
		{
			ParameterName = name;
			OleDbType = dataType;
			Size = size;
			SourceColumn = sourceColumn;
		}

		/// <summary>
		/// OleDbType and DbType are kept apart here and ResetDbType does nothing, while in the real
		/// class setting either one sets the other.
		/// </summary>
		public OleDbType OleDbType { get; set; }
		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }

		public override void ResetDbType()
		{
		}
	}

	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private readonly List<OleDbParameter> items = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter value)
		{
			items.Add(value);
			return value;
		}

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			return Add(new OleDbParameter(parameterName, value));
		}

		public override int Count { get { return items.Count; } }
		public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }

		public override int Add(object value)
		{
			items.Add((OleDbParameter)value);
			return items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}

		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains(value as OleDbParameter); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		public override int IndexOf(object value) { return items.IndexOf(value as OleDbParameter); }
		public override int IndexOf(string parameterName) { return items.FindIndex(p => p.ParameterName == parameterName); }
		public override void Insert(int index, object value) { items.Insert(index, (OleDbParameter)value); }
		public override void Remove(object value) { items.Remove(value as OleDbParameter); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (OleDbParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (OleDbParameter)value; }
	}

	public sealed class OleDbCommand : DbCommand
	{
		private static readonly Regex TopRows = new Regex(@"^\s*select\s+top\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

		public OleDbCommand()
		{
		}

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public OleDbCommand(string commandText, OleDbConnection connection, OleDbTransaction transaction) : this(commandText, connection)
		{
			Transaction = transaction;
		}

		public override string CommandText { get; set; }
		/// <summary>
		/// The timeout starts at 0 and is never passed on, where the real class starts at 30
		/// seconds.
		/// </summary>
		public override int CommandTimeout { get; set; }
		/// <summary>
		/// CommandType is not read, so a StoredProcedure or TableDirect command runs its text as
		/// plain SQL here, unlike the real class.
		/// </summary>
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new OleDbConnection Connection { get; set; }
		public new OleDbTransaction Transaction { get; set; }
		public new OleDbParameterCollection Parameters { get { return parameters; } }

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (OleDbConnection)value; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return Transaction; }
			set { Transaction = (OleDbTransaction)value; }
		}

		protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

		/// <summary>
		/// Cancel and the Prepare below do nothing here, unlike the real class, which passes both
		/// to the provider.
		/// </summary>
		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return new OleDbParameter();
		}

		/// <summary>
		/// The SQLite command for this one: Jet's "top N" as a limit, and every placeholder outside a
		/// quoted text an unnamed "?", bound by position to the parameters in their order.
		/// </summary>
		private SqliteCommand CreateInner()
		{
			if (Connection == null || Connection.Inner == null)
				throw new InvalidOperationException("The connection is not open.");
			string sql = CommandText ?? "";
			Match top = TopRows.Match(sql);
			if (top.Success)
				sql = "select " + top.Groups[2].Value + " limit " + top.Groups[1].Value;

			StringBuilder text = new StringBuilder();
			char quote = '\0';
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '\'' || c == '"')
					quote = c;
				else if (c == '@')
				{
					while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_'))
						i++;
					c = '?';
				}
				text.Append(c);
			}

			SqliteCommand inner = new SqliteCommand(text.ToString(), Connection.Inner);
			if (Transaction != null)
				inner.Transaction = Transaction.Inner;
			foreach (OleDbParameter parameter in parameters)
			{
				SqliteParameter bound = new SqliteParameter();
				bound.Value = parameter.Value ?? DBNull.Value;
				inner.Parameters.Add(bound);
			}
			return inner;
		}

		public override int ExecuteNonQuery()
		{
			try
			{
				using (SqliteCommand inner = CreateInner())
					return inner.ExecuteNonQuery();
			}
			catch (SqliteException exp)
			{
				throw new OleDbException(exp.Message, exp);
			}
		}

		public override object ExecuteScalar()
		{
			try
			{
				using (SqliteCommand inner = CreateInner())
					return OleDbDataReader.ToJet(inner.ExecuteScalar());
			}
			catch (SqliteException exp)
			{
				throw new OleDbException(exp.Message, exp);
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			try
			{
				return new OleDbDataReader(CreateInner().ExecuteReader(behavior));
			}
			catch (SqliteException exp)
			{
				throw new OleDbException(exp.Message, exp);
			}
		}
	}

	/// <summary>
	/// Rows of a command, with SQLite's 64-bit integers as Int32.
	/// </summary>
	public sealed class OleDbDataReader : DbDataReader
	{
		private readonly DbDataReader inner;

		internal OleDbDataReader(DbDataReader inner)
		{
			this.inner = inner;
		}

		internal static object ToJet(object value)
		{
			return value is long ? (object)Convert.ToInt32((long)value) : value;
		}

		public override object GetValue(int ordinal) { return ToJet(inner.GetValue(ordinal)); }

		public override int GetValues(object[] values)
		{
			int count = inner.GetValues(values);
			for (int i = 0; i < count; i++)
				values[i] = ToJet(values[i]);
			return count;
		}

		public override Type GetFieldType(int ordinal)
		{
			Type type = inner.GetFieldType(ordinal);
			return type == typeof(long) ? typeof(int) : type;
		}

		public override int Depth { get { return inner.Depth; } }
		public override int FieldCount { get { return inner.FieldCount; } }
		public override bool HasRows { get { return inner.HasRows; } }
		public override bool IsClosed { get { return inner.IsClosed; } }
		public override int RecordsAffected { get { return inner.RecordsAffected; } }
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override bool GetBoolean(int ordinal) { return inner.GetBoolean(ordinal); }
		public override byte GetByte(int ordinal) { return inner.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return inner.GetDecimal(ordinal); }
		public override double GetDouble(int ordinal) { return inner.GetDouble(ordinal); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override float GetFloat(int ordinal) { return inner.GetFloat(ordinal); }
		public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return inner.GetInt16(ordinal); }
		/// <summary>
		/// This converts whatever value the column holds, so text 12 gives 12 here, where the real
		/// reader throws InvalidCastException for a column that is not an integer.
		/// </summary>
		public override int GetInt32(int ordinal) { return Convert.ToInt32(inner.GetValue(ordinal)); }
		public override long GetInt64(int ordinal) { return inner.GetInt64(ordinal); }
		public override string GetName(int ordinal) { return inner.GetName(ordinal); }
		public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
		public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
		public override string GetString(int ordinal) { return inner.GetString(ordinal); }
		public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
		public override bool NextResult() { return inner.NextResult(); }
		public override bool Read() { return inner.Read(); }
		public override void Close() { inner.Close(); }
	}

	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter()
		{
		}

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public new OleDbCommand SelectCommand
		{
			get { return (OleDbCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new OleDbCommand InsertCommand
		{
			get { return (OleDbCommand)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}
	}
}
