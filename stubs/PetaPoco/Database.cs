// Stand-in for PetaPoco.Database (library not served): runs SQL with positional parameters
// @0, @1, … over an ADO.NET connection and maps each row to an object (column name to property),
// a Dictionary<string, object>, a List<string> or a single value.
namespace PetaPoco
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class Database
    {
        private readonly string _connectionString;
        private IDbConnection _sharedConnection;
        private int _sharedConnectionDepth;
        private IDbTransaction _transaction;
        private int _transactionDepth;
        private bool _transactionAborted;

        public Database(string connectionString, string providerName)
        {
            _connectionString = connectionString;
            Provider = DatabaseProvider.Resolve(providerName);
        }

        /// <summary>
        /// Takes the connection string and provider name of the named entry in the app's config
        /// file (connectionStrings section).
        /// </summary>
        public Database(string connectionStringName)
        {
            var entry = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (entry == null)
                throw new InvalidOperationException("No connection string named '" + connectionStringName + "' in the config file");
            _connectionString = entry.ConnectionString;
            Provider = DatabaseProvider.Resolve(entry.ProviderName);
        }

        public DatabaseProvider Provider { get; }

        public IMapper DefaultMapper { get; } = new ConventionMapper();

        /// <summary>
        /// When on, a query that does not start with SELECT gets "SELECT * " put before it, and
        /// one that does not start with FROM either also gets "FROM &lt;type name&gt;".
        /// </summary>
        public bool EnableAutoSelect { get; set; } = true;

        /// <summary>
        /// Level for the next BeginTransaction; null leaves the provider's default.
        /// </summary>
        public IsolationLevel? IsolationLevel { get; set; }

        /// <summary>
        /// The shared connection while it is open (see OpenSharedConnection), else null.
        /// </summary>
        public IDbConnection Connection
        {
            get { return _sharedConnection; }
        }

        /// <summary>
        /// Opens the connection that every command of this object runs on, or counts one more
        /// user of it when it is already open.
        /// </summary>
        public void OpenSharedConnection()
        {
            if (_sharedConnectionDepth == 0)
            {
                var connection = Provider.Factory.CreateConnection();
                connection.ConnectionString = _connectionString;
                connection.Open();
                _sharedConnection = connection;
            }
            _sharedConnectionDepth++;
        }

        /// <summary>
        /// Ends one use of the shared connection; the last one closes it.
        /// </summary>
        public void CloseSharedConnection()
        {
            if (--_sharedConnectionDepth == 0)
            {
                _sharedConnection.Dispose();
                _sharedConnection = null;
            }
        }

        public void BeginTransaction()
        {
            if (_transactionDepth == 0)
            {
                OpenSharedConnection();
                _transaction = IsolationLevel.HasValue
                    ? _sharedConnection.BeginTransaction(IsolationLevel.Value)
                    : _sharedConnection.BeginTransaction();
                _transactionAborted = false;
            }
            _transactionDepth++;
        }

        /// <summary>
        /// Commits when the outermost transaction completes, unless an inner one was aborted.
        /// </summary>
        public void CompleteTransaction()
        {
            if (_transactionDepth > 0 && --_transactionDepth == 0)
                EndTransaction();
        }

        /// <summary>
        /// Marks the transaction for rollback; the outermost level rolls back. Without an open
        /// transaction it does nothing.
        /// </summary>
        public void AbortTransaction()
        {
            if (_transactionDepth > 0)
            {
                _transactionAborted = true;
                if (--_transactionDepth == 0)
                    EndTransaction();
            }
        }

        private void EndTransaction()
        {
            try
            {
                if (_transactionAborted)
                    _transaction.Rollback();
                else
                    _transaction.Commit();
            }
            finally
            {
                _transaction.Dispose();
                _transaction = null;
                CloseSharedConnection();
            }
        }

        /// <summary>
        /// A command on the connection with args bound to @0, @1, … (null as DBNull); on the
        /// shared connection it joins the open transaction.
        /// </summary>
        public IDbCommand CreateCommand(IDbConnection connection, string sql, params object[] args)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            if (_transaction != null && connection == _sharedConnection)
                cmd.Transaction = _transaction;
            for (var i = 0; i < args.Length; i++)
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "@" + i;
                parameter.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(parameter);
            }
            return cmd;
        }

        /// <summary>
        /// Runs a statement and returns the number of rows it changed.
        /// </summary>
        public int Execute(string sql, params object[] args)
        {
            OpenSharedConnection();
            try
            {
                using (var cmd = CreateCommand(_sharedConnection, sql, args))
                    return cmd.ExecuteNonQuery();
            }
            finally
            {
                CloseSharedConnection();
            }
        }

        public int Execute(Sql sql)
        {
            return Execute(sql.SQL, sql.Arguments);
        }

        /// <summary>
        /// First column of the first row converted to T; NULL or no row gives default(T).
        /// </summary>
        public T ExecuteScalar<T>(string sql, params object[] args)
        {
            OpenSharedConnection();
            try
            {
                using (var cmd = CreateCommand(_sharedConnection, sql, args))
                    return (T)PocoColumn.ChangeType(cmd.ExecuteScalar(), typeof(T));
            }
            finally
            {
                CloseSharedConnection();
            }
        }

        /// <summary>
        /// Reads the rows lazily: the command runs when the result is first enumerated.
        /// </summary>
        public IEnumerable<T> Query<T>(string sql, params object[] args)
        {
            sql = AutoSelect<T>(sql);
            OpenSharedConnection();
            try
            {
                using (var cmd = CreateCommand(_sharedConnection, sql, args))
                using (var reader = cmd.ExecuteReader())
                {
                    var read = RowReader<T>(reader);
                    while (reader.Read())
                        yield return read(reader);
                }
            }
            finally
            {
                CloseSharedConnection();
            }
        }

        public List<T> Fetch<T>(string sql)
        {
            return Query<T>(sql).ToList();
        }

        /// <summary>
        /// Rows of page number page (from 1), itemsPerPage rows a page.
        /// </summary>
        public List<T> Fetch<T>(long page, long itemsPerPage, string sql)
        {
            return SkipTake<T>((page - 1) * itemsPerPage, itemsPerPage, sql);
        }

        public T FirstOrDefault<T>(string sql)
        {
            return Query<T>(sql).FirstOrDefault();
        }

        public List<T> SkipTake<T>(long skip, long take, string sql)
        {
            return Query<T>(Provider.BuildPageQuery(AutoSelect<T>(sql), "@0", "@1"), skip, take).ToList();
        }

        /// <summary>
        /// The totals of the whole query in pages of itemsPerPage (DataBase reads only these).
        /// </summary>
        public Page<T> Page<T>(long page, long itemsPerPage, string sql)
        {
            sql = AutoSelect<T>(sql);
            var totalItems = ExecuteScalar<long>("SELECT COUNT(*) FROM (" + sql + ") page_total");
            return new Page<T>
            {
                TotalItems = totalItems,
                TotalPages = totalItems / itemsPerPage + (totalItems % itemsPerPage > 0 ? 1 : 0),
            };
        }

        /// <summary>
        /// Inserts the object's columns into the table. With autoIncrement the key column is left
        /// to the database and the new key is returned; otherwise the object's key value is.
        /// </summary>
        public object Insert(string tableName, string primaryKeyName, bool autoIncrement, object poco)
        {
            var pd = PocoData.ForObject(poco, primaryKeyName, DefaultMapper);
            var columns = pd.Columns.Values
                            .Where(e => !e.ResultColumn && !(autoIncrement && IsNamed(e, primaryKeyName)))
                            .ToList();
            var sql = "INSERT INTO " + tableName + " (" + string.Join(",", columns.Select(e => e.ColumnName)) + ")"
                      + " VALUES (" + string.Join(",", columns.Select((e, i) => "@" + i)) + ")";
            var args = columns.Select(e => e.GetValue(poco)).ToArray();

            OpenSharedConnection();
            try
            {
                using (var cmd = CreateCommand(_sharedConnection, sql, args))
                    cmd.ExecuteNonQuery();
                if (!autoIncrement)
                    return KeyColumn(pd, primaryKeyName).GetValue(poco);
                using (var cmd = CreateCommand(_sharedConnection, Provider.GetInsertIdSql()))
                    return cmd.ExecuteScalar();
            }
            finally
            {
                CloseSharedConnection();
            }
        }

        /// <summary>
        /// Writes the object's non-key columns to the row whose key equals the object's key
        /// value; returns the number of rows changed.
        /// </summary>
        public int Update(string tableName, string primaryKeyName, object poco)
        {
            var pd = PocoData.ForObject(poco, primaryKeyName, DefaultMapper);
            var key = KeyColumn(pd, primaryKeyName);
            var columns = pd.Columns.Values.Where(e => !e.ResultColumn && e != key).ToList();
            var sql = "UPDATE " + tableName + " SET " + string.Join(",", columns.Select((e, i) => e.ColumnName + " = @" + i))
                      + " WHERE " + primaryKeyName + " = @" + columns.Count;
            var args = columns.Select(e => e.GetValue(poco)).Concat(new[] { key.GetValue(poco) }).ToArray();
            return Execute(sql, args);
        }

        private static bool IsNamed(PocoColumn column, string name)
        {
            return string.Equals(column.ColumnName, name, StringComparison.OrdinalIgnoreCase);
        }

        private static PocoColumn KeyColumn(PocoData pd, string primaryKeyName)
        {
            var key = pd.Columns.Values.FirstOrDefault(e => IsNamed(e, primaryKeyName));
            if (key == null)
                throw new InvalidOperationException("The object has no column for the key '" + primaryKeyName + "'");
            return key;
        }

        private string AutoSelect<T>(string sql)
        {
            if (!EnableAutoSelect || Regex.IsMatch(sql, @"^\s*SELECT\b", RegexOptions.IgnoreCase))
                return sql;
            if (Regex.IsMatch(sql, @"^\s*FROM\b", RegexOptions.IgnoreCase))
                return "SELECT * " + sql;
            return "SELECT * FROM " + typeof(T).Name + " " + sql;
        }

        private Func<IDataRecord, T> RowReader<T>(IDataRecord reader)
        {
            var type = typeof(T);
            if (type == typeof(Dictionary<string, object>))
                return r => (T)(object)Enumerable.Range(0, r.FieldCount)
                                                 .ToDictionary(i => r.GetName(i), i => r.IsDBNull(i) ? null : r.GetValue(i));
            if (type == typeof(List<string>))
                return r => (T)(object)Enumerable.Range(0, r.FieldCount)
                                                 .Select(i => r.IsDBNull(i) ? null : Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture))
                                                 .ToList();
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsValueType || type == typeof(string) || type == typeof(byte[]))
                return r => (T)PocoColumn.ChangeType(r.GetValue(0), type);

            // Each result column goes to the property mapped to the same name, in any case;
            // columns without a property are skipped.
            var columns = PocoData.ForType(type, DefaultMapper).Columns.Values;
            var map = Enumerable.Range(0, reader.FieldCount)
                                .Select(i => new { Index = i, Column = columns.FirstOrDefault(e => IsNamed(e, reader.GetName(i))) })
                                .Where(e => e.Column != null)
                                .ToArray();
            return r =>
            {
                var poco = Activator.CreateInstance<T>();
                foreach (var m in map)
                    m.Column.SetValue(poco, r.GetValue(m.Index));
                return poco;
            };
        }
    }
}
