// Stand-in for SQLiteKit (SQLiteDB, SQLiteQuery) over Microsoft.Data.Sqlite and its SQLitePCL statements.
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using SQLitePCL;

public class SQLiteDB
{
	internal SqliteConnection connection;

	public void Open(string path)
	{
		connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		connection.Open();
	}

	// Copies the database image held by the stream into a private in-memory database called name.
	public void OpenStream(string name, Stream stream)
	{
		byte[] bytes;
		if (stream is MemoryStream ms)
		{
			bytes = ms.ToArray();
		}
		else
		{
			stream.Position = 0;
			var copy = new MemoryStream();
			stream.CopyTo(copy);
			bytes = copy.ToArray();
		}
		string tmp = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N") + ".db");
		File.WriteAllBytes(tmp, bytes);
		try
		{
			connection = new SqliteConnection("Data Source=:memory:");
			connection.Open();
			using (var source = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = tmp, Mode = SqliteOpenMode.ReadOnly, Pooling = false }.ToString()))
			{
				source.Open();
				source.BackupDatabase(connection);
			}
		}
		finally
		{
			File.Delete(tmp);
		}
	}

	public void Close()
	{
		if (connection != null)
		{
			connection.Dispose();
		}
		connection = null;
	}

	public long LastInsertRowId()
	{
		return raw.sqlite3_last_insert_rowid(connection.Handle);
	}
}

public class SQLiteQuery
{
	sqlite3_stmt stmt;
	sqlite3 db;
	int bindIndex;
	bool hasRow;
	bool done;

	public SQLiteQuery(SQLiteDB database, string sql)
	{
		db = database.connection.Handle;
		Check(raw.sqlite3_prepare_v2(db, sql, out stmt));
		if (stmt == null || stmt.IsInvalid)
		{
			throw new Exception("SQLiteQuery: empty statement");
		}
	}

	void Check(int rc)
	{
		if (rc != raw.SQLITE_OK)
		{
			throw new Exception("SQLite error " + rc + ": " + raw.sqlite3_errmsg(db).utf8_to_string());
		}
	}

	// Each call binds the next '?' of the statement.
	public void Bind(int value)
	{
		Check(raw.sqlite3_bind_int(stmt, ++bindIndex, value));
	}
	public void Bind(double value)
	{
		Check(raw.sqlite3_bind_double(stmt, ++bindIndex, value));
	}
	public void Bind(string value)
	{
		Check(value == null ? raw.sqlite3_bind_null(stmt, ++bindIndex) : raw.sqlite3_bind_text(stmt, ++bindIndex, value));
	}
	public void Bind(byte[] value)
	{
		Check(value == null ? raw.sqlite3_bind_null(stmt, ++bindIndex) : raw.sqlite3_bind_blob(stmt, ++bindIndex, value));
	}

	public bool Step()
	{
		if (done)
		{
			return false;
		}
		int rc = raw.sqlite3_step(stmt);
		hasRow = rc == raw.SQLITE_ROW;
		if (rc == raw.SQLITE_DONE)
		{
			done = true;
		}
		else if (!hasRow)
		{
			throw new Exception("SQLite error " + rc + ": " + raw.sqlite3_errmsg(db).utf8_to_string());
		}
		return hasRow;
	}

	public string[] ColumnNames
	{
		get
		{
			var names = new string[raw.sqlite3_column_count(stmt)];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
			}
			return names;
		}
	}

	int Column(string name, int storageClass)
	{
		if (!hasRow)
		{
			throw new InvalidOperationException("SQLiteQuery: no current row");
		}
		int i = Array.IndexOf(ColumnNames, name);
		if (i < 0)
		{
			throw new ArgumentException("SQLiteQuery: no column " + name);
		}
		if (raw.sqlite3_column_type(stmt, i) != storageClass)
		{
			throw new InvalidCastException("SQLiteQuery: column " + name + " has another type");
		}
		return i;
	}

	public string GetString(string name)
	{
		return raw.sqlite3_column_text(stmt, Column(name, raw.SQLITE_TEXT)).utf8_to_string();
	}
	public int GetInteger(string name)
	{
		return raw.sqlite3_column_int(stmt, Column(name, raw.SQLITE_INTEGER));
	}
	public double GetDouble(string name)
	{
		return raw.sqlite3_column_double(stmt, Column(name, raw.SQLITE_FLOAT));
	}
	public byte[] GetBlob(string name)
	{
		return raw.sqlite3_column_blob(stmt, Column(name, raw.SQLITE_BLOB)).ToArray();
	}

	public void Release()
	{
		if (stmt != null)
		{
			stmt.Dispose();
		}
		stmt = null;
	}
}
