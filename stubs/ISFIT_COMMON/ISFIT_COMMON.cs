/*
 * Stand-in for the ISFIT_COMMON library, holding only the members that the plug-in calls: the
 * error and result types of the JSON-RPC layer, and the local database access. The database is
 * kept in memory as one list of rows per row type; queries answer with a copy of the rows of the
 * asked type and do not run their SQL text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ISFIT_COMMON.JSONRPC
{
    /// <summary>An error answered by a call; a call that succeeds answers null.</summary>
    public class SendError
    {
        public SendError(string errMessage)
        {
            ErrMessage = errMessage;
        }

        public string ErrMessage { get; private set; }
    }

    /// <summary>A call's answer: Error is null on success, and Result then holds the data.</summary>
    public class SendResult
    {
        public SendError Error { get; set; }

        public object Result { get; set; }
    }
}

namespace ISFIT_COMMON
{
    public class SqliteOper
    {
        private static readonly SqliteOper instance = new SqliteOper();
        private readonly Dictionary<Type, IList> tables = new Dictionary<Type, IList>();

        public static SqliteOper Instance
        {
            get { return instance; }
        }

        /// <summary>The stored rows of one type; callers change this list to write rows.</summary>
        public List<T> Table<T>()
        {
            lock (tables)
            {
                IList table;
                if (!tables.TryGetValue(typeof(T), out table))
                {
                    table = new List<T>();
                    tables[typeof(T)] = table;
                }
                return (List<T>)table;
            }
        }

        /// <summary>Answers with a copy of the stored rows of type T; the SQL text is not run.</summary>
        public List<T> GetLstFromDB<T>(string sql)
        {
            return new List<T>(Table<T>());
        }
    }
}
