// Stand-in for PetaPoco's DatabaseProvider (library not served): turns a provider name into an
// ADO.NET factory and supplies the SQL dialect (paging, last insert id, exists query).
namespace PetaPoco
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Reflection;

    public abstract class DatabaseProvider
    {
        protected DatabaseProvider(DbProviderFactory factory)
        {
            Factory = factory;
        }

        internal DbProviderFactory Factory { get; }

        /// <summary>
        /// Format text of a query giving 1 when a row of table {0} meets condition {1}, else 0.
        /// </summary>
        public abstract string GetExistsSql();

        /// <summary>
        /// Limits sql to take rows after skip rows; the two values go as parameters
        /// @skipParam and @takeParam.
        /// </summary>
        internal abstract string BuildPageQuery(string sql, string skipParam, string takeParam);

        /// <summary>
        /// Query giving the key of the row the connection inserted last.
        /// </summary>
        internal abstract string GetInsertIdSql();

        /// <summary>
        /// Resolves a provider name such as "System.Data.SQLite": first through the factories
        /// registered in the config files, then by loading the assembly of that name and taking
        /// its DbProviderFactory (the static Instance field every ADO.NET factory has).
        /// </summary>
        internal static DatabaseProvider Resolve(string providerName)
        {
            DbProviderFactory factory;
            var registered = DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>()
                                                .Any(e => string.Equals(e["InvariantName"] as string, providerName, StringComparison.OrdinalIgnoreCase));
            if (registered)
            {
                factory = DbProviderFactories.GetFactory(providerName);
            }
            else
            {
                var type = Assembly.Load(providerName).GetExportedTypes()
                                   .FirstOrDefault(e => typeof(DbProviderFactory).IsAssignableFrom(e) && !e.IsAbstract);
                var instance = type == null ? null : type.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
                if (instance == null)
                    throw new ArgumentException("No ADO.NET provider factory found for '" + providerName + "'");
                factory = (DbProviderFactory)instance.GetValue(null);
            }

            if (factory.GetType().Name.StartsWith("SQLite", StringComparison.OrdinalIgnoreCase))
                return new SQLiteDatabaseProvider(factory);
            throw new NotSupportedException("No SQL dialect for provider '" + providerName + "'");
        }
    }

    public class SQLiteDatabaseProvider : DatabaseProvider
    {
        public SQLiteDatabaseProvider(DbProviderFactory factory) : base(factory)
        {
        }

        public override string GetExistsSql()
        {
            return "SELECT EXISTS (SELECT 1 FROM {0} WHERE {1})";
        }

        internal override string BuildPageQuery(string sql, string skipParam, string takeParam)
        {
            return sql + " LIMIT " + takeParam + " OFFSET " + skipParam;
        }

        internal override string GetInsertIdSql()
        {
            return "SELECT last_insert_rowid()";
        }
    }
}
