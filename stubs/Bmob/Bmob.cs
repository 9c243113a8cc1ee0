// Stand-in for the Bmob cloud SDK: BmobUnity.Create keeps rows in memory per table and calls back with an object id.
using System;
using System.Collections.Generic;
using cn.bmob.exception;
using cn.bmob.http;
using cn.bmob.io;
using cn.bmob.response;
using UnityEngine;

namespace cn.bmob.io
{
    public interface IBmobWritable
    {
        void readFields(BmobInput input);
        void write(BmobOutput output, bool all);
    }

    /// <summary>The columns of one row being written.</summary>
    public class BmobOutput : Dictionary<string, object>
    {
        public void Put(string key, object value) { this[key] = value; }
    }

    /// <summary>The columns of one row being read.</summary>
    public class BmobInput
    {
        readonly IDictionary<string, object> row;
        public BmobInput(IDictionary<string, object> row) { this.row = row; }
        public string getString(string key) { return row.TryGetValue(key, out var v) ? v as string ?? v?.ToString() : null; }
    }

    public class BmobTable : IBmobWritable
    {
        public virtual void readFields(BmobInput input) { }
        public virtual void write(BmobOutput output, bool all) { }
    }
}

namespace cn.bmob.http
{
    public delegate void BmobCallback<T>(T response, BmobException exception);
}

namespace cn.bmob.response
{
    public class CreateCallbackData
    {
        public string objectId;
        public string createdAt;
    }
}

namespace cn.bmob.exception
{
    public class BmobException : Exception
    {
        public BmobException(string message) : base(message) { }
    }
}

namespace cn.bmob.api
{
    public class BmobUnity : MonoBehaviour
    {
        static readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();

        /// <summary>The rows stored in a table so far (the live list; tests read or clear it).</summary>
        public static List<Dictionary<string, object>> Rows(string table)
        {
            lock (tables)
            {
                if (!tables.TryGetValue(table, out var rows)) tables[table] = rows = new List<Dictionary<string, object>>();
                return rows;
            }
        }

        public void Create(string tablename, IBmobWritable data, BmobCallback<CreateCallbackData> callback)
        {
            var output = new BmobOutput();
            data.write(output, true);
            // The id and createdAt are made locally here. In the Bmob service, the server assigns
            // both when the row is saved.
            var resp = new CreateCallbackData
            {
                objectId = Guid.NewGuid().ToString("N").Substring(0, 10),
                createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            };
            var row = new Dictionary<string, object>(output);
            row["objectId"] = resp.objectId;
            row["createdAt"] = resp.createdAt;
            var rows = Rows(tablename);
            lock (tables) rows.Add(row);
            // Runs synchronously inside Create with a null exception. In the real SDK, the
            // callback comes after a network round trip and can carry an error.
            callback?.Invoke(resp, null);
        }
    }
}
