using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarbeRel;
using Xunit;

namespace GarbeRel.Tests
{
    /// <summary>
    /// The host programs are the stand-ins in stubs/hosts, found on PATH; each appends the
    /// arguments it got to the file HOST_STANDIN_LOG names.
    /// </summary>
    public class ExplorerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and log.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "garberel-explorer-" + Guid.NewGuid().ToString("N"));
        private readonly string log;

        public ExplorerTests()
        {
            Directory.CreateDirectory(dir);
            log = Path.Combine(dir, "hosts.log");
            // This is set before any host starts, so launched processes inherit it and write into
            // this test's log.
            Environment.SetEnvironmentVariable("HOST_STANDIN_LOG", log);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOST_STANDIN_LOG", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, because the host runs as a separate
        /// process and writes its line some time after the launch call returns. It returns the
        /// whole first matching line, for example "Explorer.exe [/select,C:\t\a.txt]". If no line
        /// appears it throws TimeoutException.
        /// </summary>
        private string WaitForHost(string name)
        {
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(log))
                {
                    // Matching the name plus a space anchors on the host name at line start. Only
                    // the first such line is returned, so a second launch of the same host needs
                    // the log cleared first.
                    var line = File.ReadAllLines(log).FirstOrDefault(l => l.StartsWith(name + " "));
                    if (line != null)
                    {
                        return line;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException(name + " was not started");
        }

        [Fact]
        public void OpenPath_ShowsFileOrFolderInExplorer()
        {
            var file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "a");

            Assert.True(Explorer.OpenPath(file, true, false).Succeed);
            Assert.Equal("Explorer.exe [/select," + file + "]", WaitForHost("Explorer.exe"));

            // Without this, WaitForHost would find the previous launch's line and pass whatever
            // the second call did.
            File.Delete(log);
            // With the second argument false, the folder itself is opened with no select switch.
            Assert.True(Explorer.OpenPath(dir, false, false).Succeed);
            Assert.Equal("Explorer.exe [" + dir + "]", WaitForHost("Explorer.exe"));
        }

        [Fact]
        public void OpenBC2_PassesOldAndNewTextFiles()
        {
            Assert.True(Explorer.OpenBC2("old text", "new text", "BC2.exe").Succeed);

            // OpenBC2 writes the two texts to fixed names in the system temp folder, not in this
            // test's folder, so Dispose does not remove them.
            var oldFile = Path.Combine(Path.GetTempPath(), "Old.txt");
            var newFile = Path.Combine(Path.GetTempPath(), "New.txt");
            Assert.Equal("BC2.exe [" + oldFile + "] [" + newFile + "]", WaitForHost("BC2.exe"));
            Assert.Equal("old text", File.ReadAllText(oldFile));
            Assert.Equal("new text", File.ReadAllText(newFile));
        }

        [Fact]
        public void OpenText_PassesATempFileHoldingTheText()
        {
            // The non-ASCII text checks that the temp file is written in an encoding
            // File.ReadAllText reads back unchanged.
            Assert.True(Explorer.OpenText("编辑 text").Succeed);

            var line = WaitForHost("UEdit32");
            // Strips the "UEdit32 [" prefix and the closing bracket to recover the temp file path
            // the host was given.
            var path = line.Substring("UEdit32 [".Length).TrimEnd(']');
            Assert.Equal("编辑 text", File.ReadAllText(path));
            // The file lies outside the test folder, so it is deleted here.
            File.Delete(path);
        }

        /// <summary>
        /// Without a third argument OpenBC2 falls back to its default program path, which is not
        /// found here, and the test expects a failed result rather than an exception.
        /// </summary>
        [Fact]
        public void RunCommand_MissingProgram_Fails()
        {
            // The compare tool's default path is a Windows one.
            Assert.False(Explorer.OpenBC2("a", "b").Succeed);
        }

        [Fact]
        public void GetAppSettingsLocalConnectString_PrefixesTheFileValue()
        {
            // Only the file value is rooted in the given folder: "data.db" with folder D becomes D
            // combined with data.db, and "Version=3" passes through unchanged.
            Assert.Equal("Data Source=" + Path.Combine(dir, "data.db") + ";Version=3",
                Explorer.GetAppSettingsLocalConnectString("Data Source=data.db;Version=3", dir));
            // A second file-valued key, Backup, is expected to get the same folder prefix.
            Assert.Equal("Data Source=" + Path.Combine(dir, "data.db") + ";Version=3;Backup=" + Path.Combine(dir, "data.db"),
                Explorer.GetAppSettingsLocalConnectString("Data Source=data.db;Version=3;Backup=data.db", dir));
        }

        [Fact]
        public void GetApplicationDataPath_CreatesTheFolder()
        {
            // The random suffix ensures the folder does not exist before the call, so its
            // existence afterwards shows the method created it.
            var suffix = "garberel-tests-" + Guid.NewGuid().ToString("N");
            var path = Explorer.GetApplicationDataPath(suffix);
            try
            {
                Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), suffix), path);
                Assert.True(Directory.Exists(path));
            }
            finally
            {
                // A non-recursive delete, which succeeds only while the created folder is still
                // empty.
                Directory.Delete(path);
            }
        }
    }
}
