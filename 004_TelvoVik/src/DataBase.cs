/*
 * Static helpers that run SQL through a PetaPoco Database and report each outcome as a
 * BaseReturnModel carrying a success flag, a message and a value. Most data methods come as a pair
 * of overloads, one opening a Database from a connection string name and one from a connection
 * string plus provider name, and nearly all of them use a Database passed in as db instead of
 * opening their own. Most catch every exception and return a failed result holding the exception
 * message and a default or empty value, so callers must check the flag rather than expect a throw.
 * The ImplTransaction overloads open a Database, begin a transaction and hand that Database to a
 * callback, which passes it on as db to the other helpers so their statements join the
 * transaction, committed only when the callback's result reports success.
 */
namespace TelvoVik
{
    using GarbeRel;
    using PetaPoco;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// 关于petapoco的使用
    /// https://github.com/CollaboratingPlatypus/PetaPoco/wiki/PetaPoco-API
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// append sql and and(sql)
        /// </summary>
        /// <param name="oldSql"></param>
        /// <param name="appendSQL"></param>
        /// <param name="linkType"></param>
        /// <returns></returns>
        public static string AppendSQL(string oldSql, string appendSQL, string linkType = "and")
        {
            // Joins two condition fragments, wrapping each side in brackets so the operators
            // inside either fragment cannot regroup with linkType; for example ("a=1 or b=2",
            // "c=3") gives "(a=1 or b=2) and (c=3)". When oldSql is null or empty the result is
            // appendSQL as given, even if that is empty too; when only appendSQL is empty, oldSql
            // comes back unchanged. GetDataCount uses this with "1 = 1" as the left side.
            return string.IsNullOrEmpty(oldSql)
                        ? appendSQL
                        : string.IsNullOrEmpty(appendSQL)
                            ? oldSql
                            : "(" + oldSql + ") " + linkType + " (" + appendSQL + ")";
        }

        /// <summary>
        /// 添加SQL（不添加括号）
        /// </summary>
        /// <param name="oldSql"></param>
        /// <param name="appendSQL"></param>
        /// <param name="linkType"></param>
        /// <returns></returns>
        public static string AppendSQLNotAppendBrackets(string oldSql, string appendSQL, string linkType = "and")
        {
            // Same join without brackets, so SQL operator precedence applies to the result: ("a=1
            // or b=2", "c=3") gives "a=1 or b=2 and c=3", which the database reads as a=1 or (b=2
            // and c=3). Use it only when both sides are single conditions or the grouping is
            // intended. The null and empty handling matches AppendSQL.
            return string.IsNullOrEmpty(oldSql)
                        ? appendSQL
                        : string.IsNullOrEmpty(appendSQL)
                            ? oldSql
                            : oldSql + " " + linkType + " " + appendSQL;
        }

        /// <summary>
        /// 获取一行数据的某个列
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> GetTableSingleValue(DataTable dt, string columnName)
        {
            // The checks run in order, null table, then no rows, then more than one row, so the
            // message names the first rule broken; only a table with exactly one row can succeed.
            if (dt == null)
                return new BaseReturnModel<object>(false, "DataTable为空", null);
            if (dt.Rows.Count <= 0)
                return new BaseReturnModel<object>(false, "DataTable.Rows 为0行", null);
            // A table with several rows is refused rather than reading the first one, and the
            // message reports the actual row count.
            if (dt.Rows.Count != 1)
                return new BaseReturnModel<object>(false, string.Format("DataTable.Rows 为{0}行", dt.Rows.Count), null);
            // Matches the column name with ordinal ==, so it is case-sensitive: a name that
            // differs only in letter case is reported as missing here, even though the row indexer
            // below would find it.
            var column = dt.Columns.Cast<DataColumn>().Where(e => e.ColumnName == columnName).SingleOrDefault();
            if (column == null)
                return new BaseReturnModel<object>(false, "DataTable.Columns中没有找到名称为" + columnName + "的列", null);
            // The value is returned as stored in the cell, so a database NULL comes back as
            // DBNull.Value with success true.
            return new BaseReturnModel<object>(true, string.Empty, dt.Rows[0][columnName]);
        }

        /// <summary>
        /// 创建petapoco操作对象
        /// https://github.com/CollaboratingPlatypus/PetaPoco/wiki/PetaPoco-API
        /// </summary>
        /// <param name="connectionString"> </param>
        /// <param name="providerName"></param>
        /// <returns></returns>
        public static Database CreateDbObject(string connectionString, string providerName)
        {
            // Returns a new PetaPoco Database; the caller owns it and can pass it as db to the
            // helpers below so they share one object, its connection and any transaction on it.
            return new Database(connectionString, providerName);
        }

        /// <summary>
        /// 创建petapoco操作对象
        /// https://github.com/CollaboratingPlatypus/PetaPoco/wiki/PetaPoco-API
        /// </summary>
        /// <param name="connectionStringName">连接字符串名字</param>
        /// <returns></returns>
        public static Database CreateDbObject(string connectionStringName)
        {
            // Opens by connection string name, which PetaPoco resolves from the application's
            // configured connection strings.
            return new Database(connectionStringName);
        }

        /// <summary>
        /// 获取分页后数据的总条数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="onePageCount"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<long> GetDataCount<T>(string sql, string connectionString, string providerName,
                                                            int onePageCount = 1, Database db = null)
        {
            // Returns the total row count of sql, not a page of data: PetaPoco's Page runs a
            // separate count query besides the page query, and TotalItems holds that count.
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db

                //即使只取1条，TotalItems的值仍然是正确的
                var mPage = db.Page<T>(0, onePageCount, sql);

                // onePageCount only sizes the page query that is fetched and thrown away; it does
                // not change TotalItems.
                return new BaseReturnModel<long>(true, string.Empty, mPage.TotalItems);
            }
            catch (Exception e)
            {
                // A failure returns 0 with success false, so a 0 count must be read together with
                // the flag.
                return new BaseReturnModel<long>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 获取分页后数据的总条数
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"></param>
        /// <param name="onePageCount"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<long> GetDataCount<T>(string sql, string connectionStringName,
                                                            int onePageCount = 1, Database db = null)
        {
            // Same as the overload above, but opens the Database from a connection string name
            // when db is null.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                var mPage = db.Page<T>(0, onePageCount, sql);
                return new BaseReturnModel<long>(true, string.Empty, mPage.TotalItems);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<long>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 获取最大ID
        /// </summary>
        /// <param name="tableName">需要传入表名</param>
        /// <param name="connectionStringName">数据库连接字符串名称</param>
        /// <param name="addOne">是否加1返回</param>
        /// <param name="maxField"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> GetMaxValue(string tableName, string connectionStringName, bool addOne = true,
                                                       string maxField = "id", Database db = null)
        {
            // Reads the largest value of maxField in tableName with ExecuteScalar<int> and
            // optionally adds one, giving a next key candidate. For example, max(id) = 41 gives 42
            // with addOne true and 41 with addOne false.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db

                // tableName and maxField are put into the SQL text as given, with no parameters,
                // so they must already be valid identifiers.
                var sql = "select max(" + maxField + ") from " + tableName;

                var ret = db.ExecuteScalar<int>(sql);

                // The +1 is applied after reading, so concurrent callers can read the same max and
                // both get the same candidate value.
                return new BaseReturnModel<int>(true, string.Empty, ret + (addOne ? 1 : 0));
            }
            catch (Exception e)
            {
                // On error the value is 0 and success is false; a 0 with success true is a real
                // result.
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 获取最大ID
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="addOne"></param>
        /// <param name="maxField"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> GetMaxValue(string tableName, string connectionString, string providerName,
                                                       bool addOne = true, string maxField = "id", Database db = null)
        {
            // Same logic as the overload above, opening by connection string and provider when db
            // is null.
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                var sql = "select max(" + maxField + ") from " + tableName;
                var ret = db.ExecuteScalar<int>(sql);
                return new BaseReturnModel<int>(true, string.Empty, ret + (addOne ? 1 : 0));
            }
            catch (Exception e)
            {
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 计算总数
        /// </summary>
        /// <param name="sql">sql语句，如果有分页限制请勿带入该方法</param>
        /// <param name="connectionStringName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetScalarValue<T>(string sql, string connectionStringName, Database db = null)
        {
            // Runs sql through ExecuteScalar<T> and returns the first column of the first row
            // converted to T. Per the parameter note, pass sql without paging limits.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                var ret = db.ExecuteScalar<T>(sql);
                return new BaseReturnModel<T>(true, string.Empty, ret);
            }
            catch (Exception ex)
            {
                // Failure gives default(T) with the message, for example 0 for int or null for
                // reference types.
                return new BaseReturnModel<T>(false, ex.Message, default(T));
            }
        }

        /// <summary>
        /// 获取标量
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetScalarValue<T>(string sql, string connectionString, string providerName, Database db = null)
        {
            // Same as the overload above, opening by connection string and provider when db is
            // null.
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                var ret = db.ExecuteScalar<T>(sql);
                return new BaseReturnModel<T>(true, string.Empty, ret);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<T>(false, ex.Message, default(T));
            }
        }

        /// <summary>
        /// 获取数据行数
        /// </summary>
        /// <param name="strWhere">查询条件</param>
        /// <param name="tableName">需要传入表名</param>
        /// <param name="connectionStringName"> </param>
        /// <param name="onePageCount">一页多少条</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> GetDataCount(string strWhere, string tableName, string connectionStringName,
                                                        int onePageCount = 1, Database db = null)
        {
            // Unlike the generic GetDataCount, this returns a page count. It counts the rows
            // matching strWhere and divides by onePageCount, rounding up.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                // AppendSQL with "1 = 1" keeps the WHERE valid when strWhere is empty: "" gives
                // "where 1 = 1", and "age > 3" gives "where (1 = 1) and (age > 3)".
                var sql = "select count(*) from " + tableName + " where " + AppendSQL("1 = 1", strWhere);
                var ret = db.ExecuteScalar<int>(sql);
                // Integer division plus one for any remainder: 25 rows with onePageCount 10 gives
                // 2 + 1 = 3 pages, and 20 rows gives exactly 2. The default onePageCount of 1
                // returns the raw row count. Zero or negative page sizes return 0 instead of
                // dividing by zero.
                var total = onePageCount <= 0 ? 0 : ret / onePageCount + (ret % onePageCount > 0 ? 1 : 0);
                return new BaseReturnModel<int>(true, string.Empty, total);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 获取数据行数
        /// </summary>
        /// <param name="strWhere">查询条件</param>
        /// <param name="tableName">需要传入表名</param>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="providerName">provider名称</param>
        /// <param name="onePageCount">一页多少条</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> GetDataCount(string strWhere, string tableName, string connectionString, string providerName, 
                                                        int onePageCount = 1, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                var sql = "select count(*) from " + tableName + " where " + AppendSQL("1 = 1", strWhere);
                var ret = db.ExecuteScalar<int>(sql);
                // Same ceiling division as the other overload; for example, 7 rows at 3 per page
                // gives 2 + 1 = 3.
                var total = onePageCount <= 0 ? 0 : ret / onePageCount + (ret % onePageCount > 0 ? 1 : 0);
                return new BaseReturnModel<int>(true, string.Empty, total);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 获取sql的第一行第一列数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetSqlFirstValue<T>(string sql, string connectionStringName, Database db = null)
        {
            // Same call as GetScalarValue: ExecuteScalar<T> reads the first column of the first
            // row. Failure yields default(T) with success false.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                var ret = db.ExecuteScalar<T>(sql);
                return new BaseReturnModel<T>(true, string.Empty, ret);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<T>(false, ex.Message, default(T));
            }
        }

        /// <summary>
        /// 获取sql的第一行第一列数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetSqlFirstValue<T>(string sql, string connectionString, string providerName, Database db = null)
        {
            // Same as the overload above, but opens the Database by connection string and
            // provider.
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                var ret = db.ExecuteScalar<T>(sql);
                return new BaseReturnModel<T>(true, string.Empty, ret);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<T>(false, ex.Message, default(T));
            }
        }

        /// <summary>
        /// 获取表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">sql语句</param>
        /// <param name="PageIndex">当前页码(从0开始)</param>
        /// <param name="OnePageCount">一页显示多少条</param>
        /// <param name="connectionStringName">db连接字符串名称</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> GetDataForPageIndex<T>(string sql, int PageIndex, int OnePageCount,
                                                                  string connectionStringName, Database db = null)
        {
            // Fetches one page of sql as T. PageIndex counts from 0, as the parameter note says.
            try
            {
                db = db != null ? db : new Database(connectionStringName); //重用传入的db                    
                // PetaPoco's paged Fetch numbers pages from 1, so the index is shifted: PageIndex
                // 2 with OnePageCount 10 asks for page 3, the rows 21 through 30.
                var ret = db.Fetch<T>(PageIndex + 1, OnePageCount, sql);
                var list = ret.ToArray();
                return new BaseReturnModel<T[]>(true, string.Empty, list);
            }
            catch (Exception e)
            {
                // Errors return an empty array rather than null, so callers can enumerate the data
                // either way.
                return new BaseReturnModel<T[]>(false, e.Message, new T[] { });
            }
        }

        /// <summary>
        /// 获取表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">sql语句</param>
        /// <param name="PageIndex">当前页码(从0开始)</param>
        /// <param name="OnePageCount">一页显示多少条</param>
        /// <param name="connectionString">db连接字符串</param>
        /// <param name="providerName">db提供程序名称（例如System.Data.SqlClient）</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> GetDataForPageIndex<T>(string sql, int PageIndex, int OnePageCount,
                                                                  string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName); //重用传入的db                    
                // Same 0-to-1 page shift as the overload above.
                var ret = db.Fetch<T>(PageIndex + 1, OnePageCount, sql);
                var list = ret.ToArray();
                return new BaseReturnModel<T[]>(true, string.Empty, list);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T[]>(false, e.Message, new T[] { });
            }
        }

        /// <summary>
        /// 获取表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionStringName">db连接字符串</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> GetDatas<T>(string sql, string connectionStringName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db                    
                // Fetches every row of sql into a list and copies it into an array; there is no
                // paging, so the whole result is held in memory.
                var lst = db.Fetch<T>(sql);
                return new BaseReturnModel<T[]>(true, string.Empty, lst.ToArray());
            }
            catch (Exception e)
            {
                // Failure yields an empty array with success false, so an empty array alone does
                // not mean no rows matched.
                return new BaseReturnModel<T[]>(false, e.Message, new T[] { });
            }
        }

        /// <summary>
        /// 获取表数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> GetDatas<T>(string sql, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName); //重用传入的db                 
                // Same as the overload above, opening by connection string and provider when db is
                // null.
                var lst = db.Fetch<T>(sql);
                return new BaseReturnModel<T[]>(true, string.Empty, lst.ToArray());
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T[]>(false, e.Message, new T[] { });
            }
        }

        /// <summary>
        /// 单条数据选择
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetData<T>(string sql, string connectionStringName, Database db = null)
        {
            // Returns the first mapped row, or default(T) when sql yields no rows.
            try
            {
                db = db != null ? db : new Database(connectionStringName); //重用传入的db                
                // FirstOrDefault does not fail on zero rows: success true with a null or default
                // value means nothing matched, and success false means the query itself failed.
                var ret = db.FirstOrDefault<T>(sql);
                return new BaseReturnModel<T>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T>(false, e.Message, default(T));
            }
        }

        /// <summary>
        /// 单条数据选择
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetData<T>(string sql, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                // Same as the overload above: an empty result gives default(T) with success true.
                var ret = db.FirstOrDefault<T>(sql);
                return new BaseReturnModel<T>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T>(false, e.Message, default(T));
            }
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> ExecuteSql(string sql, string connectionStringName, Database db = null)
        {
            // Runs a non-query statement and returns the count PetaPoco's Execute reports.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                                                                                    //小于0说明操作没有生效
                var ret = db.Execute(sql);
                return new BaseReturnModel<int>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                // On an exception the count is 0 and success is false; a successful statement that
                // touched no rows also gives 0, but with success true.
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> ExecuteSql(string sql, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                                                                                    //小于0说明操作没有生效
                var ret = db.Execute(sql);
                return new BaseReturnModel<int>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// insert操作:支持多建情况
        /// 例子：rowID = dbUtil.Insert<PD_Brand>("添加一条数据", "pd_brand", "Id", new PD_Brand{ BrandName = input.BrandName, CompanyID=input.CompanyID });
        /// </summary>
        /// <param name="model">要插入的数据</param>
        /// <param name="TableName">表名</param>
        /// <param name="PrimaryKey">主键</param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns>返回该记录的主键对应</returns>
        public static BaseReturnModel<object> Insert<T>(T model, string TableName, string PrimaryKey, string connectionStringName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionStringName); //重用传入的db
                // Splits PrimaryKey on commas, drops empty pieces and trims the rest: "A, B" gives
                // ["A", "B"] and goes to the composite-key path, while "Id" stays a single key.
                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    // InsertMultiKey gets the original PrimaryKey string and this db, so it runs
                    // on the same connection and any transaction the caller opened.
                    return InsertMultiKey(model, TableName, PrimaryKey, db);
                }

                // For a single key the insert is treated as auto-increment, so PetaPoco leaves
                // that column out of the INSERT and returns the generated key value as the result.
                var ret = db.Insert(TableName, PrimaryKey, true, model);
                return new BaseReturnModel<object>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                // Failure returns null data, which callers can tell apart from a returned key only
                // through the success flag.
                return new BaseReturnModel<object>(false, e.Message, null);
            }
        }

        /// <summary>
        /// insert操作:支持多建情况
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> Insert<T, K>(T model, string TableName, string PrimaryKey, string connectionStringName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionStringName); //重用传入的db
                // Same split and dispatch as the Insert<T> overload above.
                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    return InsertMultiKey(model, TableName, PrimaryKey, db);
                }

                var ret = db.Insert(TableName, PrimaryKey, true, model);
                return new BaseReturnModel<object>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<object>(false, e.Message, null);
            }
        }

        /// <summary>
        /// Insert操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="connectionString"> </param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> Insert<T>(T model, string TableName, string PrimaryKey, string connectionString,
                                                        string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                // Same split; the composite-key path runs on the Database opened here when db was
                // null.
                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    return InsertMultiKey(model, TableName, PrimaryKey, db);
                }
                var ret = db.Insert(TableName, PrimaryKey, true, model);
                return new BaseReturnModel<object>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<object>(false, e.Message, null);
            }
        }

        /// <summary>
        /// insert操作:支持多建情况
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="autoIncrement">是否自增</param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> Insert<T>(T model, string TableName, string PrimaryKey, bool autoIncrement, string connectionStringName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                // Same dispatch, except that autoIncrement is passed through: with false, PetaPoco
                // includes the key column and its value from the model in the INSERT.
                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    return InsertMultiKey(model, TableName, PrimaryKey, db);
                }

                var ret = db.Insert(TableName, PrimaryKey, autoIncrement, model);
                return new BaseReturnModel<object>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<object>(false, e.Message, null);
            }
        }

        /// <summary>
        /// insert操作:支持多建情况
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="autoIncrement">是否自增</param>
        /// <param name="connectionString"> </param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> Insert<T>(T model, string TableName, string PrimaryKey, bool autoIncrement, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db

                // Same split and dispatch as the overloads above; autoIncrement only affects the
                // single-key path.
                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    return InsertMultiKey(model, TableName, PrimaryKey, db);
                }

                var ret = db.Insert(TableName, PrimaryKey, autoIncrement, model);
                return new BaseReturnModel<object>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<object>(false, e.Message, null);
            }
        }

        /// <summary>
        /// Insert操作:多个主键(主键为自增的情况不支持)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> InsertMultiKey<T>(T model, string TableName, string PrimaryKey, Database db)
        {
            // Writes one row for a table keyed on several columns. PetaPoco's column map for the
            // model supplies the columns, and each value is sent as a positional parameter.
            try
            {
                // Builds the insert by hand because the single-key PetaPoco Insert cannot take a
                // composite key.
                //获得model的普查数据
                var pd = PocoData.ForObject(model, PrimaryKey, db.DefaultMapper);

                // Maps each column name to its parameter placeholder and the value read from the
                // model; the placeholders and values are later sent in the order they were added
                // here.
                var cols = new Dictionary<string, Tuple<string, object>>();

                //移除结果集时映射到的列
                var resultCols = pd.Columns.Where(e => e.Value.ResultColumn).Select(e => e).ToArray();
                // Result columns are only filled when reading query results, so they are dropped
                // from the map and never written.
                foreach (var col in resultCols)
                {
                    pd.Columns.Remove(col.Key);
                }
                // The counter gives each written column the next positional placeholder: @0, @1
                // and so on.
                var i = 0;
                foreach (var col in pd.Columns)
                {
                    if (!col.Value.ResultColumn)
                    {
                        var colVal = col.Value.GetValue(model);
                        // The value is read from the model now, so changes made to the model after
                        // this line are not written.
                        cols[col.Value.ColumnName] = new Tuple<string, object>(string.Format("@{0}", i++), colVal);
                    }
                }

                // For columns A, B and C this builds "INSERT INTO t (A,B,C) VALUES (@0,@1,@2)".
                // Every column is written, key columns included, so the model must carry the key
                // values itself.
                var sql = "INSERT INTO " + TableName + " (" + string.Join(",", new[]
                    {
                        string.Join(",", pd.Columns.Select(e => e.Value.ColumnName).ToArray())
                    }) + ")" + " VALUES (" + string.Join(",", cols.Select(e => e.Value.Item1).ToArray()) + ")";

                // The command is created on db.Connection directly, so the shared connection must
                // be open first, and is closed again after. When the db came from a transaction,
                // that connection is already in use and stays open until the transaction ends.
                db.OpenSharedConnection();
                // The statement is sent as a command on db.Connection, which is valid only after
                // the open call above; the try and finally keep the close paired with that open
                // even when the statement throws.
                int ret;
                try
                {
                    var args = cols.Select(e => e.Value.Item2).ToArray();
                    using (var cmd = db.CreateCommand(db.Connection, sql, args))
                    {
                        cmd.CommandText = sql;
                        // ExecuteNonQuery returns the number of rows affected, and that count
                        // becomes the data of the result.
                        ret = cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    // Releases this method's hold on the shared connection; a connection owned by
                    // an open transaction stays open until the transaction ends.
                    db.CloseSharedConnection();
                }

                // Succeeds only when exactly one row was inserted; any other count is a failure
                // carrying the count and the insert-failed message.
                return new BaseReturnModel<object>(ret == 1, ret == 1 ? string.Empty : "数据插入失败", ret);
            }
            catch (Exception ex)
            {
                // Errors from column mapping, SQL building or execution all end here as a failed
                // result with null data.
                return new BaseReturnModel<object>(false, ex.Message, null);
            }
        }

        /// <summary>
        /// Update操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel Update<T>(T model, string TableName, string PrimaryKey, 
                                                            string connectionStringName, Database db = null)
        {
            // Same key parsing as Insert: more than one non-empty name sends the model to
            // UpdateMultiKey on this db.
            try
            {
                //重用传入的db
                db = db != null ? db : new Database(connectionStringName);

                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    // UpdateMultiKey has no catch of its own, so its exceptions land in the catch
                    // below and come back as a failed result with the message.
                    return UpdateMultiKey(model, TableName, PrimaryKey, db);
                }

                // PetaPoco's Update writes every mapped column of the model to the row whose key
                // equals the model's key value, and returns the number of rows affected.
                var ret = db.Update(TableName, PrimaryKey, model);
                // Success means exactly one row changed; 0 rows, for example when no row has that
                // key, gives success false with an empty message.
                return new BaseReturnModel(ret == 1, string.Empty);
            }
            catch (Exception e)
            {
                return new BaseReturnModel(false, e.Message);
            }
        }



        /// <summary>
        /// Update操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="connectionString"> </param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel Update<T>(T model, string TableName, string PrimaryKey, 
                                                string connectionString, string providerName, Database db = null)
        {
            try
            {
                //重用传入的db
                db = db != null ? db : new Database(connectionString, providerName);

                var keys = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();
                if (keys.Length > 1)
                {
                    // Same composite-key dispatch as the overload above; its exceptions are caught
                    // below.
                    return UpdateMultiKey(model, TableName, PrimaryKey, db);
                }

                var ret = db.Update(TableName, PrimaryKey, model);
                // Same exactly-one-row rule as the overload above.
                return new BaseReturnModel(ret == 1, string.Empty);
            }
            catch (Exception e)
            {
                return new BaseReturnModel(false, e.Message);
            }
        }

        /// <summary>
        /// Update操作:根据查询条件修改
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableName"></param>
        /// <param name="values"></param>
        /// <param name="strWhere"></param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> Update<T>(string tableName, Dictionary<string, object> values, string strWhere, string connectionStringName, Database db = null)
        {
            // Sets the columns named by the keys of values on every row matching strWhere, using
            // positional parameters for the values.
            try
            {
                //重用传入的db
                db = db != null ? db : new Database(connectionStringName);
                string updateValue = string.Empty;
                // One placeholder per entry, numbered in enumeration order, so values {Name: "x",
                // Age: 3} give " Name=@0, Age=@1".
                var paraNo = 0;
                Sql sql = new Sql();
                foreach (var item in values)
                {
                    if (!string.IsNullOrEmpty(updateValue))
                    {
                        updateValue += ",";
                    }
                    // The dictionary keys become column names in the SQL text as given; only the
                    // values are parameterised.
                    updateValue += string.Format(" {0}=@{1}", item.Key, paraNo);
                    paraNo++;
                }
                // The values are passed in the same enumeration order as the placeholders were
                // numbered, so @0 binds to the first entry and @1 to the second.
                sql.Append("update " + tableName + " set " + updateValue, values.Select(e => e.Value).ToArray());
                if (!string.IsNullOrEmpty(strWhere))
                {
                    // With an empty strWhere no WHERE is added and the statement updates every row
                    // of the table.
                    sql.Where(strWhere);
                }
                // Returns the affected row count from Execute; any count, 0 included, is reported
                // as success.
                var ret = db.Execute(sql);
                return new BaseReturnModel<int>(true, string.Empty, ret);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 修改操作：主键为联合主键时
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model"></param>
        /// <param name="TableName"></param>
        /// <param name="PrimaryKey"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<object> UpdateMultiKey<T>(T model, string TableName, string PrimaryKey, Database db)
        {
            //获得model的普查数据
            var pd = PocoData.ForObject(model, PrimaryKey, db.DefaultMapper);

            // Updates one row of a table keyed on several columns: the non-key columns go into SET
            // and the key columns into WHERE, each as a positional parameter.
            var cols = new Dictionary<string, Tuple<string, object>>();
            // Same comma split and trim as in Insert and Update; each name must be a column in the
            // model's map.
            var keyArr = PrimaryKey.Split(',').Where(e => !string.IsNullOrEmpty(e)).Select(e => e.Trim()).ToArray();

            //移除结果集时映射到的列
            var resultCols = pd.Columns.Where(e => e.Value.ResultColumn).Select(e => e).ToArray();
            
            // Result columns are not stored in the table, so they are removed before any SET
            // clause is built.
            foreach (var col in resultCols)
            {
                pd.Columns.Remove(col.Key);
            }
            
            // Key columns are moved out of the column map into primaryCols; indexing with a name
            // that is not in the map throws KeyNotFoundException, which the calling Update turns
            // into a failed result.
            var primaryCols = new Dictionary<string, PocoColumn>();
            foreach (var key in keyArr)
            {
                var col = pd.Columns[key];
                pd.Columns.Remove(key);
                primaryCols[key] = col;
            }

            // Numbers the remaining, non-key columns @0, @1 and so on in map order, reading each
            // value from the model now.
            var i = 0;
            foreach (var col in pd.Columns)
            {
                if (!col.Value.ResultColumn)
                {
                    var colVal = col.Value.GetValue(model);
                    cols[col.Value.ColumnName] = new Tuple<string, object>(string.Format("@{0}", i++), colVal);
                }
            }

            //修改用不到主键，去掉主键
            var newCol = new List<string>();
            i = 0;
            // Builds one "column = @n" clause per non-key column, looking up the placeholder
            // assigned above.
            foreach (var col in pd.Columns)
            {
                if (keyArr.Contains(col.Key)) continue;
                var paramValue = cols[col.Key];
                newCol.Add(col.Value.ColumnName + " = " + paramValue.Item1);
            }

            var wheres = new List<string>();
            var keyArgs = new List<object>();
            // Key placeholders start right after the last SET placeholder: with two SET columns
            // the keys take @2, @3 and so on, so the two groups never collide.
            var keyParamNo = cols.Count;
            foreach (var primaryColsPair in primaryCols)
            {
                // The key values are read from the model, so the model must hold the current key
                // of the row to change.
                wheres.Add(string.Format("{0} = @{1}", primaryColsPair.Key, keyParamNo++));
                keyArgs.Add(primaryColsPair.Value.GetValue(model));
            }

            // For SET columns Name and Qty and keys A and B this builds "UPDATE t SET Name =
            // @0,Qty = @1 where A = @2 and B = @3".
            var sql = "UPDATE " + TableName + " SET " + string.Join(",", newCol) + " where " + string.Join(" and ", wheres);

            // Opened for the command and closed again after, as in InsertMultiKey.
            db.OpenSharedConnection();
            int ret;
            try
            {
                // The argument array puts the SET values first and the key values after them,
                // matching the numbering; for the example above it is [Name, Qty, A, B].
                var args = cols.Select(e => e.Value.Item2).Concat(keyArgs).ToArray();

                using (var cmd = db.CreateCommand(db.Connection, sql, args))
                {
                    cmd.CommandText = sql;
                    // The command runs on the shared connection opened just above and returns the
                    // number of rows affected.
                    ret = cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                // The finally block closes the shared connection even when the command throws; a
                // transaction's connection stays open until that transaction ends.
                db.CloseSharedConnection();
            }

            // Succeeds only when exactly one row changed; 0 rows, as when the key matches nothing,
            // gives the update-failed message with the count.
            return new BaseReturnModel<object>(ret == 1, ret == 1 ? string.Empty : "数据更新失败", ret);
        }

        /// <summary>
        /// 动态跳转页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> GetTakeDatas<T>(long skip, long take, string sql, string connectionStringName, Database db = null)
        {
            // Skips skip rows of sql and returns up to take rows, using PetaPoco's paging SQL for
            // the current provider.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db

                // Unlike GetDataForPageIndex, skip and take are row counts rather than a page
                // number: skip 20 with take 10 returns rows 21 through 30.
                var ret = db.SkipTake<T>(skip, take, sql);
                return new BaseReturnModel<T[]>(true, string.Empty, ret.ToArray());
            }
            catch (Exception e)
            {
                // Failure gives an empty array with success false.
                return new BaseReturnModel<T[]>(false, e.Message, new T[] { });
            }
        }

        /// <summary>
        /// 动态跳转页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> GetTakeDatas<T>(long skip, long take, string sql, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db                

                // Same as the overload above, opening by connection string and provider when db is
                // null.
                var ret = db.SkipTake<T>(skip, take, sql);
                return new BaseReturnModel<T[]>(true, string.Empty, ret.ToArray());
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T[]>(false, e.Message, new T[] { });
            }
        }

        /// <summary>
        /// 动态跳转页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="skip"></param>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"> </param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetTakeData<T>(long skip, string sql, string connectionStringName, Database db = null)
        {
            // Returns the single row at position skip of sql's result, counting from 0.
            try
            {
                db = db != null ? db : new Database(connectionStringName); //重用传入的db                

                // Takes at most one row, so skip 4 returns the fifth row.
                var ret = db.SkipTake<T>(skip, 1, sql);
                // When skip is past the end no row comes back, and the result is default(T) with
                // success true, so a successful call does not mean a row was found.
                var data = ret.Count == 1 ? ret[0] : default(T);
                return new BaseReturnModel<T>(true, string.Empty, data);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T>(false, e.Message, default(T));
            }
        }

        /// <summary>
        /// 动态跳转页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="skip"></param>
        /// <param name="sql"></param>
        /// <param name="connectionString"> </param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> GetTakeData<T>(long skip, string sql, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db

                var ret = db.SkipTake<T>(skip, 1, sql);
                // Same one-row pick as the overload above: no row at that position gives
                // default(T) with success true.
                var data = ret.Count == 1 ? ret[0] : default(T);
                return new BaseReturnModel<T>(true, string.Empty, data);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T>(false, e.Message, default(T));
            }
        }

        /// <summary>
        /// 返回string
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectionStringName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<List<string>> RunSqlToList(string sql, string connectionStringName, Database db = null)
        {
            // Fetches sql with List<string> as the row type; what ends up in each list depends on
            // how PetaPoco maps rows to that type.
            try
            {
                db = db != null ? db : new Database(connectionStringName); //重用传入的db
                return db.Fetch<List<string>>(sql);
            }
            catch (Exception)
            {
                // Any failure returns an empty list with no message, so an error cannot be told
                // apart from a query that returned no rows.
                return new List<List<string>>();
            }
        }

        /// <summary>
        /// 返回string
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectionString"> </param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<List<string>> RunSqlToList(string sql, string connectionString, string providerName, Database db = null)
        {
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db

                // Same as the overload above; errors also come back as an empty list.
                return db.Fetch<List<string>>(sql);
            }
            catch (Exception)
            {
                return new List<List<string>>();
            }
        }

        /// <summary>
        /// 判断表是否存在
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> TableIsExist(string tableName, string connectionString, string providerName, Database db = null)
        {
            // Asks the provider for its existence-check SQL, runs it for tableName and returns the
            // scalar it yields.
            try
            {
                db = db != null ? db : new Database(connectionString, providerName);//重用传入的db
                // GetExistsSql returns a format string specific to the database provider, with {0}
                // for the table and {1} for a condition.
                var sql = db.Provider.GetExistsSql();
                // The condition 1=1 is true for every row, so the check is not limited to
                // particular rows; tableName is put into the text as given.
                sql = string.Format(sql, tableName, "1=1");
                // The scalar is returned as is; a query error, such as one raised for a table that
                // cannot be found, goes to the catch below.
                var execValue = db.ExecuteScalar<int>(sql);
                return new BaseReturnModel<int>(true, string.Empty, execValue);
            }
            catch (Exception ex)
            {
                // Failure gives 0 with success false, so read the flag before reading the value.
                return new BaseReturnModel<int>(false, ex.Message, 0);
            }
        }

        /// <summary>
        /// 获取表数据
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connectionString">db连接字符串</param>
        /// <param name="providerName"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static BaseReturnModel<List<Dictionary<string, object>>> GetDictionaryDatas(
            string sql, string connectionString, string providerName, Database db = null)
        {
            // Returns every row as a dictionary from column name to value, so no POCO type is
            // needed for ad hoc queries.
            try
            {
                db = db != null ? db : new Database(connectionString, providerName); //重用传入的db                    

                // PetaPoco fills one dictionary per row, keyed by the column names of the result.
                var list = db.Fetch<Dictionary<string, object>>(sql);
                return new BaseReturnModel<List<Dictionary<string, object>>>(true, string.Empty, list);
            }
            catch (Exception e)
            {
                // Unlike the array-returning helpers, failure here yields null data, so callers
                // must check the flag before using the list.
                return new BaseReturnModel<List<Dictionary<string, object>>>(false, e.Message, null);
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="connectionStringName"></param>
        /// <param name="sql"></param>
        /// <param name="db"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static BaseReturnModel<T[]> ExecuteStored2Array<T>(string connectionStringName, string sql, Database db, params object[] ps)
        {

            // Runs sql, typically a stored-procedure call, with the positional arguments in ps,
            // and returns all rows mapped to T as an array.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                // With EnableAutoSelect off, PetaPoco sends sql exactly as written instead of
                // putting a SELECT clause built from T's mapping in front of it, which an EXEC
                // call needs. The flag lives on the Database, so it also changes a db passed in by
                // the caller.
                db.EnableAutoSelect = false;
                // ToArray reads every row here, so the whole query has run before auto-select is
                // switched back on.
                var rows = db.Query<T>(sql, ps).ToArray();
                // Puts the flag back so later queries on a shared db get automatic SELECT clauses
                // again.
                db.EnableAutoSelect = true;
                rows = rows == null ? new T[] { } : rows;
                return new BaseReturnModel<T[]>(true, string.Empty, rows);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T[]>(false, e.Message, new T[] {});
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connectionStringName"></param>
        /// <param name="sql"></param>
        /// <param name="db"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static BaseReturnModel<T> ExecuteStored<T>(string connectionStringName, string sql, Database db, params object[] ps)
        {
            // Same stored-procedure call as ExecuteStored2Array, but keeps only the first row
            // mapped to T.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                db.EnableAutoSelect = false;
                // PetaPoco's Query streams rows lazily, so the call is not sent to the database
                // until FirstOrDefault reads from it.
                var rows = db.Query<T>(sql, ps);
                var first = rows.FirstOrDefault();
                // Auto-select is switched back on only after FirstOrDefault, because the query
                // runs at that point and must run with it off.
                db.EnableAutoSelect = true;
                // No rows gives default(T) with success true.
                return new BaseReturnModel<T>(true, string.Empty, first);
            }
            catch (Exception e)
            {
                return new BaseReturnModel<T>(false, e.Message, default(T));
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="connectionStringName"></param>
        /// <param name="sql"></param>
        /// <param name="db"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public static BaseReturnModel<int> ExecuteStoredNotQuery(string connectionStringName, string sql,
                                                                 Database db, params object[] ps)
        {
            // Runs sql with ps as parameters and with auto-select off, reading the first column of
            // the first row as a string.
            try
            {
                db = db != null ? db : new Database(connectionStringName);//重用传入的db
                db.EnableAutoSelect = false;
                // Any scalar is read as text, so the procedure may return a number or a string.
                var result = db.ExecuteScalar<string>(sql, ps);
                db.EnableAutoSelect = true;
                // The text is passed to ObjectConvertHelper.ToInt together with -1, and whatever
                // that returns becomes the data of the result.
                return new BaseReturnModel<int>(true, string.Empty, ObjectConvertHelper.ToInt(result, -1));
            }
            catch (Exception e)
            {
                // An exception gives 0 with success false.
                return new BaseReturnModel<int>(false, e.Message, 0);
            }
        }

        /// <summary>
        /// 四处依赖了petaPoco事务
        /// 所以写一个公共的
        /// action结果如果Succeed==true，则用action返回的BaseReturnModel
        /// 如果Succeed==false，则用默认的BaseReturnModel（含异常信息）
        /// </summary>
        /// <param name="action"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static BaseReturnModel ImplTransaction(Func<Database, BaseReturnModel> action, string connectionString, string providerName,
                                                      IsolationLevel? level = null)
        {
            // The Database is created here, so the transaction belongs to this method; action must
            // use the db it receives, passing it as the db argument of the other helpers, or its
            // statements run outside the transaction.
            var db = new Database(connectionString, providerName);
            try
            {
                // Isolation level is set before BeginTransaction because it is read when the
                // transaction starts; null leaves the choice to the provider's default.
                db.IsolationLevel = level;
                // Opens the shared connection and starts the transaction, which the helpers called
                // from action then reuse.
                db.BeginTransaction();

                // Whatever action returns decides the outcome: its Succeed flag, not the absence
                // of an exception, selects commit or rollback.
                var result = action.Invoke(db);

                // A result with Succeed true commits every statement action ran on db.
                if (result.Succeed)
                {
                    db.CompleteTransaction();
                }
                else
                {
                    // A result with Succeed false rolls back everything action did, even when no
                    // exception was thrown.
                    db.AbortTransaction();
                }
                // The result from action is returned unchanged in both the commit and rollback
                // cases, so its message and data reach the caller as they are.
                return result;
            }
            catch (Exception ex)
            {
                // An exception from action or from the commit rolls back and is turned into a
                // failed result carrying only the exception message.
                db.AbortTransaction();
                return new BaseReturnModel(false, ex.Message);
            }
        }

        /// <summary>
        /// 四处依赖了petaPoco事务
        /// 所以写一个公共的
        /// action结果如果Succeed==true，则用action返回的BaseReturnModel
        /// 如果Succeed==false，则用默认的BaseReturnModel（含异常信息）
        /// </summary>
        /// <param name="action"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static BaseReturnModel<R> ImplTransaction<R>(Func<Database, BaseReturnModel<R>> action, string connectionString, string providerName,
                                                      IsolationLevel? level = null)
        {
            // Same transaction flow as the non-generic ImplTransaction, for callbacks that return
            // a value of type R; action must pass this db on to the helpers it calls.
            var db = new Database(connectionString, providerName);
            try
            {
                db.IsolationLevel = level;
                db.BeginTransaction();

                var result = action.Invoke(db);

                if (result.Succeed)
                {
                    db.CompleteTransaction();
                }
                else
                {
                    db.AbortTransaction();
                }
                return result;
            }
            catch (Exception ex)
            {
                db.AbortTransaction();
                // On an exception the caller gets default(R) with the message, so any data
                // produced by action before it threw is lost.
                return new BaseReturnModel<R>(false, ex.Message, default(R));
            }
        }

        /// <summary>
        /// 四处依赖了petaPoco事务
        /// 所以写一个公共的
        /// action结果如果Succeed==true，则用action返回的BaseReturnModel
        /// 如果Succeed==false，则用默认的BaseReturnModel（含异常信息）
        /// </summary>
        /// <param name="action"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static BaseReturnModel<R1, R2> ImplTransaction<R1, R2>(Func<Database, BaseReturnModel<R1, R2>> action, 
                                                      string connectionString, string providerName,
                                                      IsolationLevel? level = null)
        {
            // Same flow for callbacks returning two values; commit depends only on result.Succeed.
            var db = new Database(connectionString, providerName);
            try
            {
                db.IsolationLevel = level;
                db.BeginTransaction();

                var result = action.Invoke(db);

                if (result.Succeed)
                {
                    db.CompleteTransaction();
                }
                else
                {
                    db.AbortTransaction();
                }
                return result;
            }
            catch (Exception ex)
            {
                db.AbortTransaction();
                // An exception rolls back and yields default values for both R1 and R2 with the
                // exception message.
                return new BaseReturnModel<R1, R2>(false, ex.Message, default(R1), default(R2));
            }
        }

        /// <summary>
        /// 四处依赖了petaPoco事务
        /// 所以写一个公共的
        /// action结果如果Succeed==true，则用action返回的BaseReturnModel
        /// 如果Succeed==false，则用默认的BaseReturnModel（含异常信息）
        /// </summary>
        /// <param name="action"></param>
        /// <param name="connectionString"></param>
        /// <param name="providerName"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static BaseReturnModel<R1, R2, R3> ImplTransaction<R1, R2, R3>(Func<Database, BaseReturnModel<R1, R2, R3>> action, 
                                                      string connectionString, string providerName,
                                                      IsolationLevel? level = null)
        {
            // Same flow for callbacks returning three values; the Database and transaction live
            // only for this one call.
            var db = new Database(connectionString, providerName);
            try
            {
                db.IsolationLevel = level;
                db.BeginTransaction();

                var result = action.Invoke(db);

                if (result.Succeed)
                {
                    db.CompleteTransaction();
                }
                else
                {
                    db.AbortTransaction();
                }
                return result;
            }
            catch (Exception ex)
            {
                db.AbortTransaction();
                // An exception rolls back and yields default values for R1, R2 and R3 with the
                // exception message.
                return new BaseReturnModel<R1, R2, R3>(false, ex.Message, default(R1), default(R2), default(R3));
            }
        }   
    }
}
