// Example of TelvoVik: keeps a small video list in a SQLite file the way 006 does (provider
// "System.Data.SQLite", "Data Source = <file>;Version=3;"): create the table, insert, update,
// count and page through it, and a transaction that rolls back. The file goes to the folder given
// as argument, else to a new temporary folder.
using System;
using System.IO;
using System.Linq;
using GarbeRel;
using TelvoVik;

namespace TelvoVik.Example
{
    /// <summary>
    /// Named exactly like the table and columns created below.
    /// </summary>
    public class video_files
    {
        public long id { get; set; }

        public string filename { get; set; }

        public long size { get; set; }
    }

    class Program
    {
        static void Main(string[] args)
        {
            // Without an argument, a Guid-named folder gives a fresh database on each run; a given
            // folder may already hold rows from earlier runs, because the create statement skips
            // an existing table.
            string dir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "telvovik-example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "videos.db");
            string cs = "Data Source = " + file + ";Version=3;";
            const string provider = "System.Data.SQLite";
            Console.WriteLine("database: " + file);

            DataBase.ExecuteSql("create table if not exists video_files (id integer primary key autoincrement, filename text, size integer)", cs, provider);
            foreach (var name in new[] { "a.mp4", "b.mp4", "c.mp4" })
            {
                // The size comes from the first character's code: 'a' is 97, so 97000, then 98000
                // and 99000.
                BaseReturnModel<object> added = DataBase.Insert(new video_files { filename = name, size = name[0] * 1000 }, "video_files", "id", cs, provider);
                Console.WriteLine("insert " + name + ": id " + added.Data);
            }

            // Ordered by id, and the returned row is the one renamed and written back by Update.
            BaseReturnModel<video_files> first = DataBase.GetData<video_files>("select * from video_files order by id", cs, provider);
            first.Data.filename = "renamed.mp4";
            Console.WriteLine("update id " + first.Data.id + ": " + DataBase.Update(first.Data, "video_files", "id", cs, provider).Succeed);

            Console.WriteLine("rows: " + DataBase.GetDataCount("", "video_files", cs, provider).Data
                              + ", pages of 2: " + DataBase.GetDataCount("", "video_files", cs, provider, 2).Data);
            BaseReturnModel<video_files[]> page = DataBase.GetDataForPageIndex<video_files>("select * from video_files order by id", 0, 2, cs, provider);
            Console.WriteLine("first page: " + string.Join(", ", page.Data.Select(e => e.id + " " + e.filename + " " + e.size)));

            // The delete runs on the db connection the transaction passes in, and the action
            // returns an unsuccessful result; the row count printed afterwards shows whether the
            // delete was kept.
            BaseReturnModel tx = DataBase.ImplTransaction(db =>
            {
                DataBase.ExecuteSql("delete from video_files", cs, provider, db);
                return new BaseReturnModel(false, "kept: the action failed, so the delete rolled back");
            }, cs, provider);
            // The count is read with a new query outside the transaction, after it has ended.
            Console.WriteLine("transaction: " + tx.Message + "; rows " + DataBase.GetScalarValue<long>("select count(*) from video_files", cs, provider).Data);
            Console.WriteLine("exists query: " + DataBase.TableIsExist("video_files", cs, provider).Data
                              + ", max id " + DataBase.GetMaxValue("video_files", cs, provider, false).Data);
        }
    }
}
