/*
 * Tests FileM's file helpers inside a per-instance temp folder that Dispose deletes recursively.
 * The areas covered are unique-name generation, size formatting, path splitting, save/write/read,
 * recursive listing, copy and move, header-based type detection, and HTTP download. MakeFile
 * creates any parent folders and writes a small text, so a test can lay out a tree in a few calls.
 * The download test serves one request from a local HttpListener on a port freed just before.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GarbeRel;
using Xunit;

namespace GarbeRel.Tests
{
    public class FileMTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "garberel-filem-" + Guid.NewGuid().ToString("N"));

        public FileMTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Takes a path relative to the test folder, creates its parent folders, writes the text,
        /// and returns the full path.
        /// </summary>
        private string MakeFile(string relative, string text = "x")
        {
            var path = Path.Combine(dir, relative);
            // For a nested name such as "sub/a.tar.gz", this creates "sub" before the write, which
            // would otherwise fail.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void GetOnlyOneFileName_SkipsTakenNamesWithCounter()
        {
            MakeFile("a.txt");
            MakeFile("a(1).txt");
            // A folder with a candidate name also counts as taken. With a.txt and a(1).txt as
            // files and a(2).txt as a folder, the counter moves on to a(3).txt.
            Directory.CreateDirectory(Path.Combine(dir, "a(2).txt"));

            Assert.Equal("a(3).txt", FileM.GetOnlyOneFileName(dir, "a.txt"));
            Assert.Equal(Path.Combine(dir, "a(3).txt"), FileM.GetOnlyOneFileFullName(Path.Combine(dir, "a.txt")));
            // A name that is not yet taken comes back unchanged, joined to the folder.
            Assert.Equal(Path.Combine(dir, "b.txt"), FileM.GetOnlyOneFileFullName(dir, "b.txt"));
        }

        [Theory]
        [InlineData(1023L, "0Bit")]
        [InlineData(1536L, "1.50KB")]
        [InlineData(1048576L, "1.00MB")]
        [InlineData(3221225472L, "3.00GB")]
        public void FormatFileSizeString_StepsBy1024(long length, string expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes the decimal separator as a dot. The original culture is
            // restored in finally because the thread's culture outlives the test.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, FileM.FormatFileSizeString(length));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PathHelpers_SplitPathNameAndExtension()
        {
            var file = MakeFile("sub/a.tar.gz");

            Assert.Equal(Path.Combine(dir, "sub"), FileM.GetFilePath(file));
            Assert.Equal("a.tar.gz", FileM.GetFileName(file));
            // Passing false drops only the last extension, so "a.tar.gz" becomes "a.tar".
            Assert.Equal("a.tar", FileM.GetFileName(file, false));
            Assert.Equal(".gz", FileM.GetFileExt(file));
            // Passing false drops the leading dot. An empty path gives an empty extension rather
            // than an error.
            Assert.Equal("gz", FileM.GetFileExt(file, false));
            Assert.Equal("", FileM.GetFileExt(""));
        }

        [Fact]
        public void SaveWriteReadAndLength()
        {
            var file = Path.Combine(dir, "t.txt");
            FileM.SaveFile(file, "abcdef", Encoding.ASCII);
            // The second, shorter save leaves a length of 3, which shows SaveFile replaces the
            // whole file instead of writing over its start.
            FileM.SaveFile(file, "abc", Encoding.ASCII);
            Assert.Equal(3, FileM.GetFileLength(file));
            // A missing file reports length -1 instead of throwing.
            Assert.Equal(-1, FileM.GetFileLength(Path.Combine(dir, "none.txt")));

            Assert.True(FileM.WriteFile(file, "one").Succeed);
            // The fourth argument true appends to the file, giving "one+two".
            Assert.True(FileM.WriteFile(file, "+two", Encoding.UTF8, true).Succeed);
            var read = FileM.ReadFile(file);
            Assert.True(read.Succeed);
            Assert.Equal("one+two", read.Data);
        }

        [Fact]
        public void GetAllPath_ListsRootThenFilesThenSubfolders()
        {
            var a = MakeFile("a.txt");
            var b = MakeFile("s1/b.txt");
            var s2 = Path.Combine(dir, "s1", "s2");
            Directory.CreateDirectory(s2);

            // Each entry is a (path, isFile) tuple: the root folder comes first with false, then
            // the root's own files.
            var all = FileM.GetAllPath(dir);
            Assert.Equal(Tuple.Create(dir, false), all[0]);
            Assert.Equal(Tuple.Create(a, true), all[1]);
            // GetDirectories includes the root itself, followed by nested folders at every depth;
            // GetFiles also reaches into subfolders.
            Assert.Equal(new[] { dir, Path.Combine(dir, "s1"), s2 }, FileM.GetDirectories(dir));
            Assert.Equal(new[] { a, b }, FileM.GetFiles(dir));
        }

        [Fact]
        public void CopyAndMove_FilesAndFolders()
        {
            var src = MakeFile("src/a.txt", "new");
            MakeFile("src/inner/b.txt", "b");
            MakeFile("dst/a.txt", "old");
            MakeFile("dst/keep.txt", "keep");

            // Copying a folder onto one that already holds a.txt fails without overwrite. With
            // overwrite it merges: a.txt is replaced, inner/b.txt is added and keep.txt stays.
            Assert.False(FileM.Copy(Path.Combine(dir, "src"), Path.Combine(dir, "dst"), false).Succeed);
            Assert.True(FileM.Copy(Path.Combine(dir, "src"), Path.Combine(dir, "dst"), true).Succeed);
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "dst/a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(dir, "dst/inner/b.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "dst/keep.txt")));

            // Copy and Move also take single files, not only folders.
            Assert.True(FileM.Copy(src, Path.Combine(dir, "c.txt"), false).Succeed);
            Assert.True(FileM.Move(Path.Combine(dir, "c.txt"), Path.Combine(dir, "d.txt")).Succeed);
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "d.txt")));
            Assert.True(FileM.Move(Path.Combine(dir, "src"), Path.Combine(dir, "moved")).Succeed);
            Assert.True(File.Exists(Path.Combine(dir, "moved/inner/b.txt")));
            // Moving a folder removes the source folder.
            Assert.False(Directory.Exists(Path.Combine(dir, "src")));
        }

        [Fact]
        public void CopyMoveRead_MissingSource_Fails()
        {
            var missing = Path.Combine(dir, "missing");
            // Both Copy and Move report the same fixed message for a missing source. ReadFile
            // fails with an empty string as Data, not null.
            Assert.Equal("对应路径下不存在要拷贝的数据", FileM.Copy(missing, Path.Combine(dir, "x"), true).Message);
            Assert.Equal("对应路径下不存在要拷贝的数据", FileM.Move(missing, Path.Combine(dir, "x")).Message);
            var read = FileM.ReadFile(missing);
            Assert.False(read.Succeed);
            Assert.Equal(string.Empty, read.Data);
        }

        [Fact]
        public void GetRealFileExtension_ReadsImageHeaders()
        {
            // Each pair is a GDI+ format and the extension GetRealFileExtension is expected to
            // report for it.
            var formats = new[] { Tuple.Create(ImageFormat.Png, "png"), Tuple.Create(ImageFormat.Jpeg, "jpg"), Tuple.Create(ImageFormat.Bmp, "bmp") };
            foreach (var format in formats)
            {
                // The name's extension says nothing; only the header counts.
                var path = Path.Combine(dir, "image-" + format.Item2 + ".dat");
                using (var bitmap = new Bitmap(4, 4))
                {
                    // Bitmap.Save writes real encoded image data, so the file starts with that
                    // format's header despite its ".dat" name.
                    bitmap.Save(path, format.Item1);
                }
                Assert.Equal(format.Item2, FileM.GetRealFileExtension(path));
            }
            // Text behind a ".png" name gives null, and a missing file gives null instead of an
            // exception.
            Assert.Null(FileM.GetRealFileExtension(MakeFile("t.png", "text")));
            Assert.Null(FileM.GetRealFileExtension(Path.Combine(dir, "none.png")));
        }

        [Fact]
        public async Task DownloadHttpFile_SavesBodyOrReturnsFalse()
        {
            // Binding port 0 lets the OS pick a free port; the probe is stopped so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                // The server task answers one request only: 200 for "/f.bin", 404 for any other
                // path.
                var server = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes("file body");
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/f.bin" ? 200 : 404;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                var target = Path.Combine(dir, "f.bin");

                Assert.True(FileM.DownloadHttpFile(target, "http://127.0.0.1:" + port + "/f.bin"));
                Assert.Equal("file body", File.ReadAllText(target));
                // Awaiting the task surfaces any exception thrown inside the server.
                await server;
            }
            finally
            {
                listener.Stop();
            }
            // With the listener stopped nothing accepts the connection, and DownloadHttpFile is
            // expected to return false rather than throw.
            Assert.False(FileM.DownloadHttpFile(Path.Combine(dir, "g.bin"), "http://127.0.0.1:" + port + "/f.bin"));
        }
    }
}
