// Stand-in for the SQLite kit (SqliteDatabase, DataTable, DataRow) over Microsoft.Data.Sqlite; a missing database is created from its .sql template.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class DataRow : Dictionary<string, object>
{
    // null for SQL NULL (and for a column the query did not return)
    public new object this[string column]
    {
        get { object v; return TryGetValue(column, out v) ? v : null; }
        set { base[column] = value; }
    }
}

public class DataTable
{
    public List<string> Columns { get; } = new List<string>();
    public List<DataRow> Rows { get; } = new List<DataRow>();
}

public class SqliteDatabase
{
    readonly string connectionString;

    // The database is persistentDataPath/<dbName>; when missing it is made by running streamingAssetsPath/<dbName>.sql.
    public SqliteDatabase(string dbName)
    {
        string path = Path.Combine(Application.persistentDataPath, dbName);
        connectionString = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString();
        if (File.Exists(path)) return;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string template = Path.Combine(Application.streamingAssetsPath, dbName + ".sql");
        if (File.Exists(template)) ExecuteNonQuery(File.ReadAllText(template));
        else Debug.LogError("SqliteDatabase: no template " + template + ", " + dbName + " starts empty");
    }

    public void ExecuteNonQuery(string query)
    {
        Run(query, c => c.ExecuteNonQuery());
    }

    public DataTable ExecuteQuery(string query)
    {
        return Run(query, c =>
        {
            var table = new DataTable();
            using (var reader = c.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
                while (reader.Read())
                {
                    var row = new DataRow();
                    for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = Value(reader.GetValue(i));
                    table.Rows.Add(row);
                }
            }
            return table;
        });
    }

    // INTEGER -> int (long if it does not fit), REAL -> double, TEXT -> string, NULL -> null
    static object Value(object v)
    {
        if (v is DBNull) return null;
        if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
        return v;
    }

    T Run<T>(string sql, Func<SqliteCommand, T> action)
    {
        using (var connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return action(command);
            }
        }
    }
}
