/*
 * Maps plain C# classes to tables of a SQLite database through direct calls into the native
 * sqlite3 library. On Awake it resolves a writable database path and copies the bundled file from
 * StreamingAssets there when the file is missing, or every time when refreshSetting is Always. It
 * then opens a connection. Each statement-running method calls Open first; most then prepare,
 * step, finalize and close, so the connection is reopened per call, while ExecuteWithoutClose
 * keeps it open so InsertAll can wrap its rows in one transaction. Models are read and written by
 * reflection over their auto-property backing fields. PrimaryKey picks the where column, TableName
 * overrides the table name, and SQL text is built by concatenation with single quotes doubled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class EasySQLiteManager : MonoBehaviour
{
	/// <summary>
	/// Marks the property whose value identifies a row for UpdateRecord, Delete and HasRecord. It
	/// is looked up through GetProperty, so it must sit on the property itself. UpdateRecord and
	/// Delete keep the last marked property they meet; with none, their statements carry no where
	/// clause and apply to the whole table.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PrimaryKey : Attribute
	{
		public PrimaryKey()
		{
		}
	}

	/// <summary>
	/// Chooses the Android folder that GetDataBasePath puts the working copy in. The
	/// ExternalIfpossible values fall back to the matching internal folder when CanUseSdcard is
	/// false.
	/// </summary>
	public enum EnumAndroidPathSetting
	{
		PersistentExternalIfpossible,
		PersistentInternal,
		TemporaryCacheExternalIfpossible,
		TemporaryCacheInternal
	}

	public enum EnumiOSPathSetting
	{
		StreamingAssets,
		PersistentDataPath,
		TemporaryCachePath
	}

	/// <summary>
	/// Read by Init only when the working file already exists: OnlyNotExist keeps it, and Always
	/// overwrites it with the bundled copy, discarding rows written since.
	/// </summary>
	public enum EnumRefreshSetting
	{
		OnlyNotExist,
		Always
	}

	/// <summary>
	/// Without this attribute, GetTableName falls back to the class name; [TableName("items")] on
	/// class Item gives "items", and an unmarked Item gives "Item".
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableName : Attribute
	{
		private string _name;
		public TableName(string name)
		{
			_name = name;
		}
		public string GetName()
		{
			return _name;
		}
	}

	/// <summary>
	/// Receives the single column aliased AS mycount from the count and sum queries; ExecuteQuery
	/// matches it to the property by name, ignoring case.
	/// </summary>
	private class MyCount
	{
		public int mycount { get; set; }
	}

	private class Info
	{
		public string name { get; set; }
		public string type { get; set; }
		public string cid { get; set; }
		public string notnull { get; set; }
		public string dflt_value { get; set; }
		public string pk { get; set; }
	}

	/// <summary>
	/// Result codes of the sqlite3 C API: prepare and finalize are checked against OK, a step that
	/// yields a row returns ROW, and a finished statement returns DONE.
	/// </summary>
	private const int SQLITE_OK = 0;

	private const int SQLITE_ROW = 100;

	private const int SQLITE_DONE = 101;

	private const int SQLITE_INTEGER = 1;

	private const int SQLITE_FLOAT = 2;

	private const int SQLITE_TEXT = 3;

	private const int SQLITE_BLOB = 4;

	private const int SQLITE_NULL = 5;

	[DllImport("sqlite3", EntryPoint = "sqlite3_open")]
	private static extern int sqlite3_open([MarshalAs(UnmanagedType.LPStr)] string filename, out IntPtr db);

	[DllImport("sqlite3", EntryPoint = "sqlite3_close")]
	private static extern int sqlite3_close(IntPtr db);

	[DllImport("sqlite3", EntryPoint = "sqlite3_prepare_v2")]
	private static extern int sqlite3_prepare_v2(IntPtr db, [MarshalAs(UnmanagedType.LPStr)] string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail);

	[DllImport("sqlite3", EntryPoint = "sqlite3_step")]
	private static extern int sqlite3_step(IntPtr stmHandle);

	[DllImport("sqlite3", EntryPoint = "sqlite3_finalize")]
	private static extern int sqlite3_finalize(IntPtr stmHandle);

	[DllImport("sqlite3", EntryPoint = "sqlite3_errmsg")]
	private static extern IntPtr sqlite3_errmsg(IntPtr db);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_count")]
	private static extern int sqlite3_column_count(IntPtr stmHandle);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_name")]
	private static extern IntPtr sqlite3_column_name(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_type")]
	private static extern int sqlite3_column_type(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_int")]
	private static extern int sqlite3_column_int(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_text")]
	private static extern IntPtr sqlite3_column_text(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_double")]
	private static extern double sqlite3_column_double(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_blob")]
	private static extern IntPtr sqlite3_column_blob(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_column_bytes")]
	private static extern int sqlite3_column_bytes(IntPtr stmHandle, int iCol);

	[DllImport("sqlite3", EntryPoint = "sqlite3_bind_text")]
	private static extern int sqlite3_bind_text(IntPtr stmHandle, int iParam, [MarshalAs(UnmanagedType.LPStr)] string value, int nByte, IntPtr destructor);

	[DllImport("sqlite3", EntryPoint = "sqlite3_bind_int64")]
	private static extern int sqlite3_bind_int64(IntPtr stmHandle, int iParam, long value);

	/// <summary>
	/// Returns nonzero when no transaction is open on the connection and 0 between BEGIN and
	/// COMMIT.
	/// </summary>
	[DllImport("sqlite3", EntryPoint = "sqlite3_get_autocommit")]
	private static extern int sqlite3_get_autocommit(IntPtr db);

	/// <summary>
	/// When set, the Execute methods log each statement before running it: ExecuteNonQuery and
	/// ExecuteQuery as plain messages, the others as errors.
	/// </summary>
	public bool isDebug;

	public EasySQLiteManager.EnumAndroidPathSetting androidPathSetting;

	public EasySQLiteManager.EnumiOSPathSetting iosPathSetting;

	public EasySQLiteManager.EnumiOSPathSetting editorPathSetting;

	public EasySQLiteManager.EnumRefreshSetting refreshSetting;

	/// <summary>
	/// File name of both the bundled database under StreamingAssets and the working copy; Awake and
	/// GetDataBasePath append it to their folders.
	/// </summary>
	public string dataBaseFileName;

	/// <summary>
	/// Native handle, meaningful only while isOpen is true; Close releases it, and the next Open
	/// replaces it.
	/// </summary>
	private IntPtr connection;

	private string dataBasePath;

	private string masterPath;

	/// <summary>
	/// Guards Open and Close so that repeated calls neither open twice nor close a released handle;
	/// Open sets it only after sqlite3_open succeeds.
	/// </summary>
	private bool isOpen;

	private void Awake()
	{
		// Both paths must be set before Init and Open, which check, copy and open through them.
		this.dataBasePath = this.GetDataBasePath();
		this.masterPath = Path.Combine(Application.streamingAssetsPath, this.dataBaseFileName);
		this.Init();
		this.Open();
	}

	/// <summary>
	/// Runs one statement that should return no rows, then closes the connection on both outcomes.
	/// A statement that yields a row makes step return ROW rather than DONE, so it is reported as a
	/// failure. It also returns false when the database could not be opened.
	/// </summary>
	public bool ExecuteNonQuery(string query)
	{
		if (this.isDebug)
		{
			UnityEngine.Debug.Log("sql:" + query);
		}
		this.Open();
		bool result;
		if (!this.isOpen)
		{
			result = false;
		}
		else
		{
			IntPtr stmHandle = this.Prepare(query);
			if (EasySQLiteManager.sqlite3_step(stmHandle) != EasySQLiteManager.SQLITE_DONE)
			{
				UnityEngine.Debug.LogWarning("Could not execute SQL statement._" + Marshal.PtrToStringAnsi(EasySQLiteManager.sqlite3_errmsg(this.connection)) + ":" + query);
				this.Finalize(stmHandle);
				this.Close();
				result = false;
			}
			else
			{
				this.Finalize(stmHandle);
				this.Close();
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Args fill the ? placeholders in order. Returns null when the database can't be opened, and
	/// an empty list when nothing matches.
	/// </summary>
	public List<T> Select<T>(string sql, params object[] args) where T : new()
	{
		return this.ExecuteQuery<T>(sql, args);
	}

	/// <summary>
	/// Uses the runtime type for the attribute lookup and for the fallback name, so that Put, whose
	/// T is object, still names the model's own table.
	/// </summary>
	public string GetTableName<T>(T model)
	{
		Attribute customAttribute = Attribute.GetCustomAttribute(model.GetType(), typeof(EasySQLiteManager.TableName));
		string result;
		if (customAttribute != null)
		{
			result = (customAttribute as EasySQLiteManager.TableName).GetName();
		}
		else
		{
			result = model.GetType().Name;
		}
		return result;
	}

	/// <summary>
	/// Reads the attribute from the type argument itself, so it serves Count, SumField, DeleteAll
	/// and the others, which have no instance to inspect.
	/// </summary>
	public string GetTableName<T>()
	{
		Attribute customAttribute = Attribute.GetCustomAttribute(typeof(T), typeof(EasySQLiteManager.TableName));
		string result;
		if (customAttribute != null)
		{
			result = (customAttribute as EasySQLiteManager.TableName).GetName();
		}
		else
		{
			result = typeof(T).Name;
		}
		return result;
	}

	/// <summary>
	/// Column names come from auto-property backing fields, "&lt;Name&gt;k__BackingField" becomes
	/// "Name". Any field without a '&lt;' in its name makes Substring throw. Strings are quoted
	/// with ' doubled, so O'Neil is written as 'O''Neil'. A null string is written as '' rather
	/// than NULL. Booleans are written as 1 or 0, and every other type is written through ToString
	/// in the invariant culture, so that a decimal separator is always '.'.
	/// </summary>
	public bool Insert<T>(T model)
	{
		// Each backing field becomes one column, in the order reflection returns the fields; a
		// model with no fields leaves both builders empty, and the Remove calls below then throw.
		FieldInfo[] fields = model.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		StringBuilder columnsSql = new StringBuilder();
		StringBuilder valuesSql = new StringBuilder();
		for (int i = 0; i < fields.Length; i++)
		{
			// For <Score>k__BackingField, IndexOf(">") is 6 and Substring(1, 5) yields Score.
			columnsSql.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1));
			columnsSql.Append(",");
			TypeCode typeCode = Type.GetTypeCode(fields[i].FieldType);
			switch (typeCode)
			{
			case TypeCode.String:
			{
				valuesSql.Append("'");
				string text = (string)fields[i].GetValue(model);
				if (text != null)
				{
					valuesSql.Append(text.Replace("'", "''"));
				}
				else
				{
					valuesSql.Append(text);
				}
				valuesSql.Append("',");
				break;
			}
			case TypeCode.Boolean:
				if ((bool)fields[i].GetValue(model))
				{
					valuesSql.Append("1");
				}
				else
				{
					valuesSql.Append("0");
				}
				valuesSql.Append(",");
				break;
			default:
				valuesSql.Append(Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture));
				valuesSql.Append(",");
				break;
			}
		}
		// Drops the trailing comma from both lists, so Id = 3 and Name = Ann become the columns
		// Id,Name and the values 3,'Ann'.
		columnsSql = columnsSql.Remove(columnsSql.Length - 1, 1);
		valuesSql = valuesSql.Remove(valuesSql.Length - 1, 1);
		// Example result: INSERT INTO Item(Id,Name) values (3,'Ann');
		string query = string.Concat(new string[]
		{
			"INSERT INTO ",
			this.GetTableName<T>(model),
			"(",
			columnsSql.ToString(),
			") values (",
			valuesSql.ToString(),
			");"
		});
		return this.ExecuteNonQuery(query);
	}

	/// <summary>
	/// Sets every column from the model, the key included, and restricts the update to the row
	/// whose PrimaryKey value matches. The where clause is built only in the String and default
	/// branches, so a Boolean property marked as the key gives no where clause.
	/// </summary>
	public bool UpdateRecord<T>(T model)
	{
		FieldInfo[] fields = model.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		string whereClause = string.Empty;
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < fields.Length; i++)
		{
			TypeCode typeCode = Type.GetTypeCode(fields[i].FieldType);
			// GetProperty finds only public properties, so each backing field here must belong to
			// a public auto-property, or its null result makes GetCustomAttribute throw
			// ArgumentNullException.
			Attribute customAttribute = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(EasySQLiteManager.PrimaryKey));
			switch (typeCode)
			{
			case TypeCode.String:
				// Convert.ToString turns a null string into an empty one, so Replace never sees
				// null and the column is set to ''.
				stringBuilder.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "',");
				if (customAttribute != null)
				{
					whereClause = " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "'";
				}
				break;
			case TypeCode.Boolean:
				if ((bool)fields[i].GetValue(model))
				{
					stringBuilder.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = 1,");
				}
				else
				{
					stringBuilder.Append(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = 0,");
				}
				break;
			default:
				stringBuilder.Append(string.Concat(new object[]
				{
					fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1),
					" = ",
					Convert.ToString(fields[i].GetValue(model), CultureInfo.InvariantCulture),
					","
				}));
				if (customAttribute != null)
				{
					whereClause = string.Concat(new object[]
					{
						" where ",
						fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1),
						" = ",
						fields[i].GetValue(model)
					});
				}
				break;
			}
		}
		stringBuilder = stringBuilder.Remove(stringBuilder.Length - 1, 1);
		// With Id 3 as key: update Item set Id = 3,Name = 'Ann' where Id = 3;
		string query = string.Concat(new string[]
		{
			"update ",
			this.GetTableName<T>(model),
			" set ",
			stringBuilder.ToString(),
			whereClause,
			";"
		});
		return this.ExecuteNonQuery(query);
	}

	/// <summary>
	/// Reads only the PrimaryKey field and ignores the rest of the model. With no marked property,
	/// the statement has no where clause and empties the table.
	/// </summary>
	public bool Delete<T>(T model)
	{
		FieldInfo[] fields = model.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		string whereClause = string.Empty;
		for (int i = 0; i < fields.Length; i++)
		{
			EasySQLiteManager.PrimaryKey primaryKey = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(EasySQLiteManager.PrimaryKey)) as EasySQLiteManager.PrimaryKey;
			if (primaryKey != null)
			{
				if (Type.GetTypeCode(fields[i].FieldType) == TypeCode.String)
				{
					whereClause = " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = '" + Convert.ToString(fields[i].GetValue(model)).Replace("'", "''") + "'";
				}
				else
				{
					whereClause = " where " + fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1) + " = " + fields[i].GetValue(model);
				}
			}
		}
		// Example: DELETE FROM Item where Id = 3
		string query = "DELETE FROM " + this.GetTableName<T>(model) + whereClause;
		return this.ExecuteNonQuery(query);
	}

	/// <summary>
	/// sqlite_master holds one row per schema object, so the count is 1 when a table with this
	/// exact name exists and 0 otherwise. If the database can't be opened, Select returns null and
	/// indexing it throws.
	/// </summary>
	public bool ExistTable<T>() where T : new()
	{
		string sql = "Select count(*) AS mycount From sqlite_master WHERE type='table' AND name='" + this.GetTableName<T>() + "'";
		List<EasySQLiteManager.MyCount> list = this.Select<EasySQLiteManager.MyCount>(sql);
		return list[0].mycount == 1;
	}

	/// <summary>
	/// Reads column 0 of each row as int; sqlite3_column_int converts text and real values and
	/// gives 0 for NULL. Returns null when the database can't be opened.
	/// </summary>
	public List<int> ExecuteSelectInt(string query)
	{
		if (this.isDebug)
		{
			UnityEngine.Debug.LogError("sql:" + query);
		}
		this.Open();
		List<int> result;
		if (!this.isOpen)
		{
			result = null;
		}
		else
		{
			IntPtr stmHandle = this.Prepare(query);
			List<int> list = new List<int>();
			while (EasySQLiteManager.sqlite3_step(stmHandle) == EasySQLiteManager.SQLITE_ROW)
			{
				int value = EasySQLiteManager.sqlite3_column_int(stmHandle, 0);
				list.Add(value);
			}
			this.Finalize(stmHandle);
			this.Close();
			result = list;
		}
		return result;
	}

	/// <summary>
	/// Reads column 0 of each row as text; a NULL value gives a null pointer, which PtrToStringAnsi
	/// turns into a null entry.
	/// </summary>
	public List<string> ExecuteSelectString(string query)
	{
		if (this.isDebug)
		{
			UnityEngine.Debug.LogError("sql:" + query);
		}
		this.Open();
		List<string> result;
		if (!this.isOpen)
		{
			result = null;
		}
		else
		{
			IntPtr stmHandle = this.Prepare(query);
			List<string> list = new List<string>();
			while (EasySQLiteManager.sqlite3_step(stmHandle) == EasySQLiteManager.SQLITE_ROW)
			{
				string item = Marshal.PtrToStringAnsi(EasySQLiteManager.sqlite3_column_text(stmHandle, 0));
				list.Add(item);
			}
			this.Finalize(stmHandle);
			this.Close();
			result = list;
		}
		return result;
	}

	public bool HasColumn<T>(string columnName) where T : new()
	{
		string sql = "PRAGMA table_info(" + this.GetTableName<T>() + ")";
		List<EasySQLiteManager.Info> list = this.Select<EasySQLiteManager.Info>(sql);
		foreach (EasySQLiteManager.Info column in list)
		{
			if (column.name == columnName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// whereStr is appended after a space as raw SQL and must carry its own keyword, e.g. "where
	/// Score &gt; 10". The zero branch covers a statement that returned no row.
	/// </summary>
	public int Count<T>(string whereStr = "")
	{
		string sql = "Select count(*) AS mycount From " + this.GetTableName<T>() + " " + whereStr;
		List<EasySQLiteManager.MyCount> list = this.Select<EasySQLiteManager.MyCount>(sql);
		int result;
		if (list.Count == 0)
		{
			result = 0;
		}
		else
		{
			result = list[0].mycount;
		}
		return result;
	}

	/// <summary>
	/// Runs one INSERT per item inside a single BEGIN/COMMIT, keeping the connection open between
	/// rows. The column list comes from list[0], so every item must have the same shape. A failed
	/// row (a constraint, say) is left out, and the other rows are committed together.
	/// </summary>
	public void InsertAll<T>(List<T> list)
	{
		// An empty list returns at once, without beginning a transaction.
		if (list.Count != 0)
		{
			FieldInfo[] fields = list[0].GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			StringBuilder columnsSql = new StringBuilder();
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo fieldInfo = fields[i];
				columnsSql.Append(fieldInfo.Name.Substring(1, fieldInfo.Name.IndexOf(">") - 1));
				columnsSql.Append(",");
			}
			columnsSql = columnsSql.Remove(columnsSql.Length - 1, 1);
			// Run without closing, so the connection that holds the transaction stays open for the
			// inserts.
			this.ExecuteWithoutClose("BEGIN;");
			StringBuilder rowSql = new StringBuilder();
			foreach (T model in list)
			{
				StringBuilder valuesSql = new StringBuilder();
				for (int j = 0; j < fields.Length; j++)
				{
					FieldInfo fieldInfo = fields[j];
					TypeCode typeCode = Type.GetTypeCode(fieldInfo.FieldType);
					switch (typeCode)
					{
					case TypeCode.String:
					{
						valuesSql.Append("'");
						string text = (string)fieldInfo.GetValue(model);
						if (text != null)
						{
							valuesSql.Append(text.Replace("'", "''"));
						}
						else
						{
							valuesSql.Append(text);
						}
						valuesSql.Append("',");
						break;
					}
					case TypeCode.Boolean:
						if ((bool)fieldInfo.GetValue(model))
						{
							valuesSql.Append("1");
						}
						else
						{
							valuesSql.Append("0");
						}
						valuesSql.Append(",");
						break;
					default:
						valuesSql.Append(Convert.ToString(fieldInfo.GetValue(model), CultureInfo.InvariantCulture));
						valuesSql.Append(",");
						break;
					}
				}
				valuesSql = valuesSql.Remove(valuesSql.Length - 1, 1);
				// Wraps the row as (v1,v2) and strips the trailing comma, giving e.g. INSERT INTO
				// Item(Id,Name) values (3,'Ann');
				rowSql.Append("(");
				rowSql.Append(valuesSql.ToString());
				rowSql.Append("),");
				rowSql = rowSql.Remove(rowSql.Length - 1, 1);
				// The table name also comes from list[0], so every item goes into the first item's
				// table.
				this.ExecuteWithoutClose(string.Concat(new string[]
				{
					"INSERT INTO ",
					this.GetTableName<T>(list[0]),
					"(",
					columnsSql.ToString(),
					") values ",
					rowSql.ToString(),
					";"
				}));
				rowSql = new StringBuilder();
			}
			// ExecuteNonQuery closes the connection after COMMIT, so the next call starts from a
			// fresh Open.
			this.ExecuteNonQuery("COMMIT;");
		}
	}

	/// <summary>
	/// Has no where clause, so every row is removed while the table itself stays.
	/// </summary>
	public void DeleteAll<T>()
	{
		string query = "DELETE FROM " + this.GetTableName<T>();
		this.ExecuteNonQuery(query);
	}

	/// <summary>
	/// A sum over no rows is NULL and reads back as 0. A real-valued sum is truncated to int by
	/// sqlite3_column_int, e.g. 2.5 gives 2. whereStr follows the same rule as in Count.
	/// </summary>
	public int SumField<T>(string fieldName, string whereStr = "") where T : class
	{
		string sql = "Select sum(" + fieldName + ") AS mycount From " + this.GetTableName<T>() + " " + whereStr;
		List<EasySQLiteManager.MyCount> list = this.Select<EasySQLiteManager.MyCount>(sql);
		int result;
		if (list.Count == 0)
		{
			result = 0;
		}
		else
		{
			result = list[0].mycount;
		}
		return result;
	}

	/// <summary>
	/// Upsert in two statements: HasRecord probes by primary key, then UpdateRecord or Insert runs,
	/// and the bool result of either is discarded.
	/// </summary>
	public void Put(object model)
	{
		if (this.HasRecord(model))
		{
			this.UpdateRecord<object>(model);
		}
		else
		{
			this.Insert<object>(model);
		}
	}

	public void ShowColumn<T>() where T : new()
	{
		string sql = "PRAGMA table_info(" + this.GetTableName<T>() + ")";
		List<EasySQLiteManager.Info> list = this.Select<EasySQLiteManager.Info>(sql);
		foreach (EasySQLiteManager.Info column in list)
		{
			UnityEngine.Debug.Log(string.Concat(new string[]
			{
				"info.name",
				column.name,
				"type:",
				column.type,
				",notnull",
				column.notnull,
				",dflt_value",
				column.dflt_value,
				",pk",
				column.pk
			}));
		}
	}

	/// <summary>
	/// Reports whether at least one row matches the model's PrimaryKey value. With no marked
	/// property there is no where clause, so any row in the table counts.
	/// </summary>
	private bool HasRecord(object model)
	{
		this.Open();
		FieldInfo[] fields = model.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		string query = "Select * From " + this.GetTableName<object>(model);
		for (int i = 0; i < fields.Length; i++)
		{
			Attribute customAttribute = Attribute.GetCustomAttribute(model.GetType().GetProperty(fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1)), typeof(EasySQLiteManager.PrimaryKey));
			if (customAttribute != null)
			{
				TypeCode typeCode = Type.GetTypeCode(fields[i].FieldType);
				if (typeCode != TypeCode.String)
				{
					// Example: Select * From Item where Id = 3;
					query = string.Concat(new object[]
					{
						query,
						" where ",
						fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1),
						" = ",
						fields[i].GetValue(model),
						";"
					});
				}
				else
				{
					query = string.Concat(new object[]
					{
						query,
						" where ",
						fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1),
						" = '",
						Convert.ToString(fields[i].GetValue(model)).Replace("'", "''"),
						"';"
					});
				}
			}
		}
		IntPtr stmHandle = this.Prepare(query);
		bool result = EasySQLiteManager.sqlite3_step(stmHandle) == EasySQLiteManager.SQLITE_ROW;
		this.Finalize(stmHandle);
		this.Close();
		return result;
	}

	/// <summary>
	/// Leaves the connection open on success so that BEGIN and the following statements share one
	/// connection. A failure closes it, unless a transaction is still open on it.
	/// </summary>
	public bool ExecuteWithoutClose(string query)
	{
		if (this.isDebug)
		{
			UnityEngine.Debug.LogError("sql:" + query);
		}
		this.Open();
		bool result;
		if (!this.isOpen)
		{
			result = false;
		}
		else
		{
			IntPtr stmHandle = this.Prepare(query);
			if (EasySQLiteManager.sqlite3_step(stmHandle) != EasySQLiteManager.SQLITE_DONE)
			{
				UnityEngine.Debug.Log("queryerror:" + query);
				UnityEngine.Debug.LogError("Could not execute SQL statement._" + Marshal.PtrToStringAnsi(EasySQLiteManager.sqlite3_errmsg(this.connection)));
				this.Finalize(stmHandle);
				// Inside InsertAll's BEGIN this returns 0, so a failed row leaves the connection
				// and transaction open for the remaining rows and the COMMIT.
				if (EasySQLiteManager.sqlite3_get_autocommit(this.connection) != 0)
				{
					this.Close();
				}
				result = false;
			}
			else
			{
				this.Finalize(stmHandle);
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds one new T per result row by matching column names to property names, ignoring case.
	/// Columns with no matching property are skipped, and properties with no column keep the values
	/// new T() gave them.
	/// </summary>
	private List<T> ExecuteQuery<T>(string query, object[] args) where T : new()
	{
		if (this.isDebug)
		{
			UnityEngine.Debug.Log("sql:" + query);
		}
		this.Open();
		List<T> result;
		if (!this.isOpen)
		{
			result = null;
		}
		else
		{
			IntPtr stmHandle = this.Prepare(query);
			// Binds args to the ? placeholders in order: strings as text (copied, -1 = SQLITE_TRANSIENT), other values as integers.
			for (int a = 0; a < args.Length; a++)
			{
				if (args[a] is string) EasySQLiteManager.sqlite3_bind_text(stmHandle, a + 1, (string)args[a], -1, new IntPtr(-1));
				else EasySQLiteManager.sqlite3_bind_int64(stmHandle, a + 1, Convert.ToInt64(args[a]));
			}
			int columnCount = EasySQLiteManager.sqlite3_column_count(stmHandle);
			List<T> list = new List<T>();
			FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// Keys are compared ignoring case, so two properties whose names differ only in case
			// make Add throw.
			Dictionary<string, FieldInfo> dictionary = new Dictionary<string, FieldInfo>(StringComparer.InvariantCultureIgnoreCase);
			for (int i = 0; i < fields.Length; i++)
			{
				string propertyName = fields[i].Name.Substring(1, fields[i].Name.IndexOf(">") - 1);
				propertyName = propertyName.ToLower();
				dictionary.Add(propertyName, fields[i]);
			}
			// Column count and names belong to the prepared statement rather than to a row, so
			// they are read once, before stepping.
			string[] columnNames = new string[columnCount];
			for (int j = 0; j < columnCount; j++)
			{
				string columnName = Marshal.PtrToStringAnsi(EasySQLiteManager.sqlite3_column_name(stmHandle, j));
				columnNames[j] = columnName.ToLower();
			}
			while (EasySQLiteManager.sqlite3_step(stmHandle) == EasySQLiteManager.SQLITE_ROW)
			{
				T item = new T();
				for (int k = 0; k < columnCount; k++)
				{
					if (!dictionary.ContainsKey(columnNames[k]))
					{
						continue;
					}
					FieldInfo fieldInfo = dictionary[columnNames[k]];
					TypeCode typeCode = Type.GetTypeCode(fieldInfo.FieldType);
					switch (typeCode)
					{
					case TypeCode.Int16:
					case TypeCode.Int32:
					{
						int value = EasySQLiteManager.sqlite3_column_int(stmHandle, k);
						// An Int16 field needs a boxed short, because FieldInfo.SetValue does not
						// narrow a boxed int; a NULL value reads as 0.
						dictionary[columnNames[k]].SetValue(item, typeCode == TypeCode.Int16 ? (object)(short)value : value);
						break;
					}
					case TypeCode.Int64:
					{
						// Int64 is read as text and parsed, keeping all 64 bits. A NULL value
						// makes PtrToStringAnsi return null, which reads as 0, as for Int32.
						long longValue = long.Parse(Marshal.PtrToStringAnsi(EasySQLiteManager.sqlite3_column_text(stmHandle, k)) ?? "0");
						dictionary[columnNames[k]].SetValue(item, longValue);
						break;
					}
					case TypeCode.String:
					{
						string stringValue = Marshal.PtrToStringAnsi(EasySQLiteManager.sqlite3_column_text(stmHandle, k));
						dictionary[columnNames[k]].SetValue(item, stringValue);
						break;
					}
					case TypeCode.Boolean:
						// Only an integer value of exactly 1 reads as true; 0, 2 and NULL all read
						// as false.
						if (EasySQLiteManager.sqlite3_column_int(stmHandle, k) == 1)
						{
							dictionary[columnNames[k]].SetValue(item, true);
						}
						else
						{
							dictionary[columnNames[k]].SetValue(item, false);
						}
						break;
					case TypeCode.Single:
					{
						float floatValue = (float)EasySQLiteManager.sqlite3_column_double(stmHandle, k);
						dictionary[columnNames[k]].SetValue(item, floatValue);
						break;
					}
					case TypeCode.Double:
					{
						double doubleValue = EasySQLiteManager.sqlite3_column_double(stmHandle, k);
						dictionary[columnNames[k]].SetValue(item, doubleValue);
						break;
					}
					default:
						// Types such as DateTime, Decimal or Byte are logged, and the field keeps
						// its default.
						UnityEngine.Debug.LogError("this type code not supported:" + typeCode);
						break;
					}
				}
				list.Add(item);
			}
			this.Finalize(stmHandle);
			this.Close();
			result = list;
		}
		return result;
	}

	/// <summary>
	/// Length -1 reads the string up to its terminator, and with no tail pointer only the first
	/// statement is compiled. On failure the error is logged, and the out handle, which sqlite3
	/// sets to null, is returned as is.
	/// </summary>
	private IntPtr Prepare(string query)
	{
		IntPtr result;
		if (EasySQLiteManager.sqlite3_prepare_v2(this.connection, query, -1, out result, IntPtr.Zero) != EasySQLiteManager.SQLITE_OK)
		{
			IntPtr ptr = EasySQLiteManager.sqlite3_errmsg(this.connection);
			UnityEngine.Debug.LogError(Marshal.PtrToStringAnsi(ptr) + ":" + query);
		}
		return result;
	}

	/// <summary>
	/// Must run once per prepared handle and before Close, because sqlite3_close refuses a
	/// connection that still has unfinalized statements.
	/// </summary>
	private void Finalize(IntPtr stmHandle)
	{
		if (EasySQLiteManager.sqlite3_finalize(stmHandle) != EasySQLiteManager.SQLITE_OK)
		{
			UnityEngine.Debug.LogWarning("Could not finalize SQL statement.");
		}
	}

	/// <summary>
	/// Joins the chosen Android directory and the file name with '/'. The ExternalIfpossible
	/// settings use external storage only when CanUseSdcard reports that persistentDataPath already
	/// points there.
	/// </summary>
	public string GetDataBasePath()
	{
		string result;
		switch (this.androidPathSetting)
		{
		case EasySQLiteManager.EnumAndroidPathSetting.PersistentExternalIfpossible:
			if (EasySQLiteManager.CanUseSdcard())
			{
				result = EasySQLiteManager.GetPersistentExternal() + "/" + this.dataBaseFileName;
			}
			else
			{
				result = EasySQLiteManager.GetPersistentInternal() + "/" + this.dataBaseFileName;
			}
			break;
		case EasySQLiteManager.EnumAndroidPathSetting.PersistentInternal:
			result = EasySQLiteManager.GetPersistentInternal() + "/" + this.dataBaseFileName;
			break;
		case EasySQLiteManager.EnumAndroidPathSetting.TemporaryCacheExternalIfpossible:
			if (EasySQLiteManager.CanUseSdcard())
			{
				result = EasySQLiteManager.GetCacheExternal() + "/" + this.dataBaseFileName;
			}
			else
			{
				result = EasySQLiteManager.GetCacheInternal() + "/" + this.dataBaseFileName;
			}
			break;
		case EasySQLiteManager.EnumAndroidPathSetting.TemporaryCacheInternal:
			result = EasySQLiteManager.GetCacheInternal() + "/" + this.dataBaseFileName;
			break;
		default:
			UnityEngine.Debug.LogError("pathError");
			result = null;
			break;
		}
		return result;
	}

	/// <summary>
	/// Copies the bundled database when no working file exists. If one exists, OnlyNotExist keeps
	/// it and Always replaces it. Open also calls Init again whenever the file has gone missing.
	/// </summary>
	private void Init()
	{
		if (!this.HasDatabaseFile())
		{
			this.CopyDatabase();
		}
		else
		{
			EasySQLiteManager.EnumRefreshSetting enumRefreshSetting = this.refreshSetting;
			switch (enumRefreshSetting)
			{
			case EasySQLiteManager.EnumRefreshSetting.OnlyNotExist:
				break;
			default:
				if (enumRefreshSetting != EasySQLiteManager.EnumRefreshSetting.Always)
				{
					UnityEngine.Debug.LogError("error refreshSetting");
				}
				else
				{
					this.CopyDatabase();
				}
				break;
			}
		}
	}

	private void Open()
	{
		// Does nothing while a connection is open, so every method can call it before each
		// statement.
		if (!this.isOpen)
		{
			if (!this.HasDatabaseFile())
			{
				this.Init();
			}
			// sqlite3_open creates a new empty file if the path is missing. The file check just
			// above runs Init first, so the bundled copy is used instead; if that copy failed, the
			// database is not opened.
			if (!this.HasDatabaseFile() || EasySQLiteManager.sqlite3_open(this.dataBasePath, out this.connection) != EasySQLiteManager.SQLITE_OK)
			{
				UnityEngine.Debug.LogError("Could not open database file:" + this.dataBasePath);
			}
			else
			{
				this.isOpen = true;
			}
		}
	}

	/// <summary>
	/// Resets isOpen even when nothing was open, so the next Open always reconnects.
	/// </summary>
	private void Close()
	{
		if (this.isOpen)
		{
			EasySQLiteManager.sqlite3_close(this.connection);
		}
		this.isOpen = false;
	}

	/// <summary>
	/// Copies nothing when the working path is the bundled path itself. Reading through WWW also
	/// reaches StreamingAssets inside the Android package, where File cannot. The empty loop blocks
	/// the calling thread until the read finishes. Init ignores the result; Open's second file
	/// check is what catches a failed copy.
	/// </summary>
	private bool CopyDatabase()
	{
		bool result;
		if (this.masterPath == this.dataBasePath)
		{
			result = true;
		}
		else
		{
			WWW www = new WWW(this.masterPath);
			while (!www.isDone)
			{
			}
			if (string.IsNullOrEmpty(www.error))
			{
				// Overwrites any working file already at dataBasePath.
				File.WriteAllBytes(this.dataBasePath, www.bytes);
				UnityEngine.Debug.LogError("DoneCopy");
				result = true;
			}
			else
			{
				UnityEngine.Debug.LogError("FailCopy");
				result = false;
			}
		}
		return result;
	}

	private bool HasDatabaseFile()
	{
		return File.Exists(this.dataBasePath);
	}

	private bool isConnectionOpen { get; set; }

	/// <summary>
	/// True when Unity's persistentDataPath equals the app's external files directory, meaning
	/// Unity already placed its data on external storage. A null external directory makes the
	/// comparison false.
	/// </summary>
	public static bool CanUseSdcard()
	{
		bool result;
		if (Application.persistentDataPath == EasySQLiteManager.GetPersistentExternal())
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public static string GetPersistentExternal()
	{
		string canonicalPath;
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// Calling getExternalFilesDir(null) asks for the app's root external directory.
				// When no storage is mounted, Android returns null, and so does this method.
				using (AndroidJavaObject directory = activity.Call<AndroidJavaObject>("getExternalFilesDir", new object[]
				{
					null
				}))
				{
					canonicalPath = (directory != null) ? directory.Call<string>("getCanonicalPath", new object[0]) : null;
				}
			}
		}
		return canonicalPath;
	}

	/// <summary>
	/// Asks the current Activity through JNI for its internal files directory and returns that
	/// directory's canonical path; the two cache getters below follow the same pattern with
	/// getCacheDir and getExternalCacheDir.
	/// </summary>
	public static string GetPersistentInternal()
	{
		string canonicalPath;
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject directory = activity.Call<AndroidJavaObject>("getFilesDir", new object[0]))
				{
					canonicalPath = directory.Call<string>("getCanonicalPath", new object[0]);
				}
			}
		}
		return canonicalPath;
	}

	public static string GetCacheInternal()
	{
		string canonicalPath;
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject directory = activity.Call<AndroidJavaObject>("getCacheDir", new object[0]))
				{
					canonicalPath = directory.Call<string>("getCanonicalPath", new object[0]);
				}
			}
		}
		return canonicalPath;
	}

	public static string GetCacheExternal()
	{
		string canonicalPath;
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject directory = activity.Call<AndroidJavaObject>("getExternalCacheDir", new object[0]))
				{
					canonicalPath = directory.Call<string>("getCanonicalPath", new object[0]);
				}
			}
		}
		return canonicalPath;
	}
}
