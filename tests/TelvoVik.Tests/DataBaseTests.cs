/*
 * Tests TelvoVik's DataBase helpers. SqlTextTests covers the pure helpers, SQL joining and
 * single-cell reads from a DataTable, with no database. DataBaseTests gives each test a new SQLite
 * file seeded with five item rows (ids 1–5, qty 1–5, the last name null) and an empty pair table
 * with a composite key. Calls alternate between the "telvovik" config entry and the explicit
 * connection string with provider, so both overload families hit the same file. The tests cover
 * fetching, paging, counting, scalars, inserts and updates, stored statements and transactions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using GarbeRel;
using TelvoVik;
using Xunit;

namespace TelvoVik.Tests
{
    public class SqlTextTests
    {
        [Theory]
        [InlineData("a=1 or b=2", "c=3", "(a=1 or b=2) and (c=3)", "a=1 or b=2 and c=3")]
        [InlineData("", "c=3", "c=3", "c=3")]
        [InlineData("a=1", null, "a=1", "a=1")]
        [InlineData(null, "", "", "")]
        public void AppendSQL_JoinsWithAndWithoutBrackets(string oldSql, string appendSql, string withBrackets, string without)
        {
            // When both sides have text, each is wrapped in brackets so an "or" on the left cannot
            // bind to the appended condition. An empty or null side yields the other side
            // unchanged.
            Assert.Equal(withBrackets, DataBase.AppendSQL(oldSql, appendSql));
            Assert.Equal(without, DataBase.AppendSQLNotAppendBrackets(oldSql, appendSql));
        }

        [Theory]
        [InlineData(-1, "Id")]
        [InlineData(0, "Id")]
        [InlineData(2, "Id")]
        [InlineData(1, "ID")]
        public void GetTableSingleValue_FailsUnlessOneRowAndTheColumn(int rows, string column)
        {
            // A negative count stands for a null table; otherwise rows hold ids 1..rows. The
            // one-row case asks for "ID" while the column is "Id", so its expected failure shows
            // the name must match exactly.
            var dt = rows < 0 ? null : Table(Enumerable.Range(1, rows).Cast<object>().ToArray());

            var r = DataBase.GetTableSingleValue(dt, column);

            Assert.False(r.Succeed);
            Assert.NotEmpty(r.Message);
            Assert.Null(r.Data);
        }

        [Fact]
        public void GetTableSingleValue_ReadsTheCell()
        {
            Assert.Equal(7, DataBase.GetTableSingleValue(Table(7), "Id").Data);
            // A DBNull cell still succeeds and returns DBNull.Value itself, not null.
            var nullCell = DataBase.GetTableSingleValue(Table(DBNull.Value), "Id");
            Assert.True(nullCell.Succeed);
            Assert.Same(DBNull.Value, nullCell.Data);
        }

        /// <summary>
        /// Builds a table with one int column "Id" and one row per argument.
        /// </summary>
        private static DataTable Table(params object[] ids)
        {
            var dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            foreach (var id in ids)
                dt.Rows.Add(id);
            return dt;
        }
    }

    /// <summary>
    /// Each case gets a fresh SQLite file in a temporary folder. The "telvovik" entry of App.config
    /// reaches it through |DataDirectory|, the connection-string overloads through _cs.
    /// </summary>
    public class DataBaseTests : IDisposable
    {
        private const string Provider = "System.Data.SQLite";
        private const string Name = "telvovik";
        private const string AllItems = "select * from item order by id";
        private readonly string _dir;
        private readonly string _cs;

        public class item
        {
            public long id { get; set; }
            public string name { get; set; }
            public int qty { get; set; }
        }

        public class pair
        {
            public int a { get; set; }
            public int b { get; set; }
            public string note { get; set; }
        }

        public DataBaseTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "telvovik-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            // ADO.NET replaces |DataDirectory| in connection strings with this AppDomain value, so
            // the config entry points at this test's folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", _dir);
            // The explicit connection string names the same file, so both overload families share
            // one database.
            _cs = "Data Source = " + Path.Combine(_dir, "telvovik.db") + ";Version=3;";
            // One ExecuteSql call runs several statements; autoincrement assigns ids 1 to 5 to the
            // seeded rows.
            var r = DataBase.ExecuteSql("create table item (id integer primary key autoincrement, name text, qty integer);"
                                        + "create table pair (a integer, b integer, note text, primary key (a, b));"
                                        + "insert into item (name, qty) values ('a', 1), ('b', 2), ('c', 3), ('d', 4), (null, 5);",
                                        _cs, Provider);
            Assert.True(r.Succeed, r.Message);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The where text is appended to the SQL as is, so callers write the condition with its
        /// quoting.
        /// </summary>
        private long Count(string where)
        {
            return DataBase.GetScalarValue<long>("select count(*) from item where " + where, _cs, Provider).Data;
        }

        [Fact]
        public void FetchOneAndMany_MapColumnsToProperties()
        {
            var many = DataBase.GetDatas<item>(AllItems, Name);
            Assert.True(many.Succeed, many.Message);
            // The row with a null name maps to a null property; the qty values 1+2+3+4+5 give 15.
            Assert.Equal(new[] { "a", "b", "c", "d", null }, many.Data.Select(e => e.name));
            Assert.Equal(15, many.Data.Sum(e => e.qty));

            Assert.Equal("b", DataBase.GetData<item>("select * from item where id = 2", _cs, Provider).Data.name);
            // A query that matches no row succeeds with null Data.
            var none = DataBase.GetData<item>("select * from item where id = 9", Name);
            Assert.True(none.Succeed);
            Assert.Null(none.Data);
        }

        [Fact]
        public void PagesAndSkipTake_CountRowsFromZero()
        {
            // Page indexes start at zero. Page 1 with size 2 skips two rows and gives ids 3 and 4,
            // and page 2 gives only id 5. GetTakeDatas(1, 2) skips one row and takes two;
            // GetTakeData(3) gives the fourth row.
            Assert.Equal(new long[] { 3, 4 }, DataBase.GetDataForPageIndex<item>(AllItems, 1, 2, Name).Data.Select(e => e.id));
            Assert.Equal(new long[] { 5 }, DataBase.GetDataForPageIndex<item>(AllItems, 2, 2, _cs, Provider).Data.Select(e => e.id));
            Assert.Equal(new long[] { 2, 3 }, DataBase.GetTakeDatas<item>(1, 2, AllItems, _cs, Provider).Data.Select(e => e.id));
            Assert.Equal(4, DataBase.GetTakeData<item>(3, AllItems, Name).Data.id);
            // An index past the last row succeeds with null Data.
            var past = DataBase.GetTakeData<item>(9, AllItems, _cs, Provider);
            Assert.True(past.Succeed);
            Assert.Null(past.Data);
        }

        [Fact]
        public void RowsAsStringsOrDictionaries()
        {
            var lists = DataBase.RunSqlToList("select id, name from item where id in (1, 5) order by id", Name);
            // Every cell becomes a string, and a NULL cell stays null.
            Assert.Equal(new[] { new List<string> { "1", "a" }, new List<string> { "5", null } }, lists);

            var dicts = DataBase.GetDictionaryDatas("select id, name from item where id = 1", _cs, Provider);
            Assert.True(dicts.Succeed, dicts.Message);
            // Dictionary values keep the provider's types, so SQLite's integer id comes back as a
            // long.
            Assert.Equal(1L, dicts.Data.Single()["id"]);
            Assert.Equal("a", dicts.Data.Single()["name"]);
        }

        [Theory]
        [InlineData("", 1, 5)]
        [InlineData("", 2, 3)]
        [InlineData("qty <= 4", 2, 2)]
        [InlineData("", 0, 0)]
        public void GetDataCount_GivesPagesByCeilingDivision(string where, int onePageCount, int expected)
        {
            // Pages are the ceiling of rows over page size: 5/2 gives 3, and the four rows with
            // qty <= 4 over 2 give 2. An empty where counts all rows, and a page size of 0 gives 0
            // instead of failing.
            var r = DataBase.GetDataCount(where, "item", Name, onePageCount);

            Assert.True(r.Succeed, r.Message);
            Assert.Equal(expected, r.Data);
        }

        [Fact]
        public void GetDataCountOfSql_GivesTotalItems()
        {
            // This overload counts the query's rows, 5, whatever page size is passed.
            Assert.Equal(5, DataBase.GetDataCount<item>(AllItems, _cs, Provider, 2).Data);
            Assert.Equal(5, DataBase.GetDataCount<item>(AllItems, Name, 2).Data);
            Assert.Equal(5, DataBase.GetDataCount<item>(AllItems, Name).Data);
        }

        [Fact]
        public void ScalarsAndMaxValues()
        {
            Assert.Equal(15, DataBase.GetScalarValue<long>("select sum(qty) from item", Name).Data);
            Assert.Equal("a", DataBase.GetSqlFirstValue<string>("select name from item order by id", _cs, Provider).Data);

            // By default the result is the largest id plus one (5+1=6); false gives the raw
            // maximum. For pair, column "a" is read instead.
            Assert.Equal(6, DataBase.GetMaxValue("item", Name).Data);
            Assert.Equal(5, DataBase.GetMaxValue("item", _cs, Provider, false).Data);
            // An empty table's max is NULL, read as 0.
            Assert.Equal(1, DataBase.GetMaxValue("pair", Name, true, "a").Data);
        }

        [Fact]
        public void ExecuteSql_ReturnsRowsChanged()
        {
            // Rows with qty 4 and 5 match, so 2 rows change and 3 remain.
            var r = DataBase.ExecuteSql("delete from item where qty > 3", Name);

            Assert.True(r.Succeed, r.Message);
            Assert.Equal(2, r.Data);
            Assert.Equal(3, Count("1=1"));
        }

        [Fact]
        public void BadSql_ComesBackAsAFailedModel()
        {
            const string bad = "select * from nothing";
            var datas = DataBase.GetDatas<item>(bad, _cs, Provider);
            Assert.False(datas.Succeed);
            // The provider's error message names the missing table. On failure GetDatas returns an
            // empty list and RunSqlToList an empty result, while GetDictionaryDatas returns null.
            Assert.Contains("nothing", datas.Message);
            Assert.Empty(datas.Data);
            Assert.False(DataBase.ExecuteSql("delete from nothing", Name).Succeed);
            Assert.False(DataBase.GetScalarValue<int>(bad, Name).Succeed);
            Assert.Null(DataBase.GetDictionaryDatas(bad, _cs, Provider).Data);
            Assert.Empty(DataBase.RunSqlToList(bad, Name));
        }

        [Fact]
        public void Insert_OneKeyGivesTheNewId_TwoKeysGiveTheRowCount()
        {
            // With the single key "id" the result is the new id, 6 after the five seeded rows, as
            // a long.
            var one = DataBase.Insert(new item { name = "e", qty = 6 }, "item", "id", Name);
            Assert.True(one.Succeed, one.Message);
            Assert.Equal(6L, one.Data);
            Assert.Equal(1, Count("id = 6 and name = 'e' and qty = 6"));

            // The composite key list still works with spaces and a trailing comma; for composite
            // keys the result is the number of rows inserted, 1.
            var two = DataBase.Insert(new pair { a = 1, b = 2, note = "x" }, "pair", "a, b,", _cs, Provider);
            Assert.True(two.Succeed, two.Message);
            Assert.Equal(1, two.Data);
            // The same composite key again breaks the table's key.
            Assert.False(DataBase.Insert(new pair { a = 1, b = 2 }, "pair", "a,b", Name).Succeed);
        }

        [Fact]
        public void UpdateByModel_SucceedsOnlyWhenOneRowChanged()
        {
            Assert.True(DataBase.Update(new item { id = 2, name = "B", qty = 20 }, "item", "id", _cs, Provider).Succeed);
            Assert.Equal(1, Count("id = 2 and name = 'B' and qty = 20"));

            // When no row has id 9, the update fails with an empty message rather than an error
            // text.
            var none = DataBase.Update(new item { id = 9, name = "x" }, "item", "id", Name);
            Assert.False(none.Succeed);
            Assert.Equal(string.Empty, none.Message);
        }

        [Fact]
        public void UpdateMultiKey_ChangesTheRowMatchingEveryKey()
        {
            DataBase.ExecuteSql("insert into pair values (1, 2, 'x'), (1, 3, 'y'), (2, 3, 'y')", Name);

            // Only the row matching both a=1 and b=3 changes, so notes in (a, b) order read x, z,
            // y. A key pair matching no row fails.
            Assert.True(DataBase.Update(new pair { a = 1, b = 3, note = "z" }, "pair", "a,b", Name).Succeed);
            var notes = DataBase.RunSqlToList("select note from pair order by a, b", Name).Select(e => e[0]);
            Assert.Equal(new[] { "x", "z", "y" }, notes);
            Assert.False(DataBase.Update(new pair { a = 3, b = 3 }, "pair", "a,b", _cs, Provider).Succeed);
        }

        [Fact]
        public void MultiKeyInsertAndUpdate_CloseTheSharedConnection()
        {
            // A shared db object is passed in; its null Connection after each call shows the
            // composite-key helpers closed the connection they used.
            var db = DataBase.CreateDbObject(Name);

            Assert.True(DataBase.Insert(new pair { a = 1, b = 2, note = "x" }, "pair", "a,b", Name, db).Succeed);
            Assert.Null(db.Connection);
            Assert.True(DataBase.Update(new pair { a = 1, b = 2, note = "y" }, "pair", "a,b", Name, db).Succeed);
            Assert.Null(db.Connection);
        }

        [Theory]
        [InlineData("qty > 3", 2)]
        [InlineData("", 5)]
        public void UpdateByCondition_SetsValuesOnMatchingRows(string where, int expected)
        {
            // The name contains a quote, and the Count check matches it with SQL's doubled-quote
            // escape, so the value reached the table intact. An empty where updates all five rows.
            var values = new Dictionary<string, object> { { "name", "n'1" }, { "qty", 0 } };

            var r = DataBase.Update<item>("item", values, where, Name);

            Assert.True(r.Succeed, r.Message);
            Assert.Equal(expected, r.Data);
            Assert.Equal(expected, Count("name = 'n''1' and qty = 0"));
        }

        [Theory]
        [InlineData("item", true, 1)]
        [InlineData("pair", true, 0)]
        [InlineData("nothing", false, 0)]
        public void TableIsExist_FailsForAMissingTable(string table, bool succeed, int value)
        {
            // item, which has rows, gives 1; pair, which exists but is empty, succeeds with 0; a
            // missing table fails with 0.
            var r = DataBase.TableIsExist(table, _cs, Provider);

            Assert.Equal(succeed, r.Succeed);
            Assert.Equal(value, r.Data);
        }

        [Fact]
        public void StoredStatements_RunAsGivenWithArguments()
        {
            // SQLite has no stored procedures: a VALUES statement stands in, which auto-select
            // would break.
            var db = DataBase.CreateDbObject(Name);
            // @0 and @1 are bound from the trailing arguments 3 and 4, and each returned row fills
            // one array element. EnableAutoSelect reads true on the shared db after the call.
            var rows = DataBase.ExecuteStored2Array<long>(Name, "values (@0), (@1)", db, 3, 4);
            Assert.True(rows.Succeed, rows.Message);
            Assert.Equal(new long[] { 3, 4 }, rows.Data);
            Assert.True(db.EnableAutoSelect);

            // A null db makes the helper work from the config name alone. A numeric text gives
            // that number as the result, and non-numeric text gives -1.
            Assert.Equal("x", DataBase.ExecuteStored<string>(Name, "values (@0)", null, "x").Data);
            Assert.Equal(12, DataBase.ExecuteStoredNotQuery(Name, "values (@0)", null, "12").Data);
            Assert.Equal(-1, DataBase.ExecuteStoredNotQuery(Name, "values (@0)", null, "x").Data);
        }

        [Theory]
        [InlineData("commit")]
        [InlineData("fail")]
        [InlineData("throw")]
        public void ImplTransaction_CommitsOnlyOnSucceed(string outcome)
        {
            // The callback works through the transaction's db. Commit happens only when its model
            // succeeds; a failed model or a thrown exception rolls the insert back, and an
            // exception's message becomes the result's message.
            var r = DataBase.ImplTransaction(db =>
            {
                Assert.True(DataBase.ExecuteSql("insert into item (name) values ('t')", null, db).Succeed);
                if (outcome == "throw")
                    throw new InvalidOperationException("boom");
                return new BaseReturnModel(outcome == "commit", outcome);
            }, _cs, Provider);

            Assert.Equal(outcome == "commit", r.Succeed);
            Assert.Equal(outcome == "throw" ? "boom" : outcome, r.Message);
            Assert.Equal(outcome == "commit" ? 1 : 0, Count("name = 't'"));
        }

        [Fact]
        public void ImplTransaction_GenericOverloads()
        {
            // The typed overload returns the callback's model unchanged, here the new id 6 from
            // the committed insert.
            var one = DataBase.ImplTransaction(db => DataBase.Insert(new item { name = "t" }, "item", "id", null, db), _cs, Provider);
            Assert.Equal(6L, one.Data);

            var two = DataBase.ImplTransaction(db =>
            {
                DataBase.ExecuteSql("delete from item", null, db);
                // Data2 of a failed model still comes back to the caller even though the delete is
                // rolled back.
                return new BaseReturnModel<int, string>(false, "no", 1, "x");
            }, _cs, Provider);
            Assert.Equal("x", two.Data2);

            var three = DataBase.ImplTransaction<int, string, long>(db =>
            {
                DataBase.ExecuteSql("delete from item", null, db);
                throw new InvalidOperationException("boom");
            }, _cs, Provider);
            // A throwing callback yields a failed model with the exception's message and default
            // values in every data slot.
            Assert.Equal(new object[] { false, "boom", 0, null, 0L }, new object[] { three.Succeed, three.Message, three.Data1, three.Data2, three.Data3 });

            // Both deletes were rolled back and the first insert was committed, so 5 + 1 = 6 rows
            // remain.
            Assert.Equal(6, Count("1=1"));
        }
    }
}
