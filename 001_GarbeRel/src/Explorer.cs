/*
 * Static helpers that hand paths and text to external programs through Process.Start, plus helpers
 * that resolve local paths. OpenPath and RunCommand launch programs and report failures as a
 * BaseReturnModel. OpenBC2 and OpenText first write their text to temporary files and then call
 * RunCommand with the quoted file paths. As a result, a launch failure comes back as a result,
 * while a failure writing the files throws. The path helpers rewrite a relative value inside a
 * settings string and create a folder under the user's application-data directory.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace GarbeRel
{
    public class Explorer
    {
        /// <summary>
        /// For a file path, the two flags decide the action: open Explorer with the file selected,
        /// open the file itself, both, or neither. For a directory path, that folder is opened
        /// whatever the flags say. A path that is neither a file nor a directory still returns
        /// success.
        /// </summary>
        public static BaseReturnModel OpenPath(string filePath, bool isOpenDir, bool isOpenFile)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    if (isOpenDir)
                    {
                        ProcessStartInfo arg = new ProcessStartInfo("Explorer.exe");
                        arg.Arguments = " /select," + filePath;
                        Process.Start(arg);
                    }
                    if (isOpenFile)
                    {
                        // Starting the file name directly leaves the choice of program to the
                        // shell's file association.
                        Process.Start(filePath);
                    }
                }
                else if (Directory.Exists(filePath))
                {
                    ProcessStartInfo arg = new ProcessStartInfo("Explorer.exe");
                    arg.Arguments = filePath;
                    Process.Start(arg);
                }
                return new BaseReturnModel(true, string.Empty);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel(false, ex.Message);
            }
        }
        /// <summary>
        /// 运行命令
        /// </summary>
        /// <param name="file"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static BaseReturnModel RunCommand(string file, string cmd)
        {
            try
            {
                // The Process object is disposed right after Start, so the method neither waits
                // for the program nor reads its exit code. Success means only that the program
                // started.
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = file;
                    process.StartInfo.Arguments = cmd;

                    process.Start();
                }

                return new BaseReturnModel(true, string.Empty);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel(false, ex.Message);
            }
        }

        /// <summary>
        /// 打开 BC2 比较文件
        /// </summary>
        /// <param name="oldText"></param>
        /// <param name="newText"></param>
        /// <param name="bc2Path"></param>
        /// <returns></returns>
        public static BaseReturnModel OpenBC2(string oldText, string newText, string bc2Path = @"C:\Program Files (x86)\Beyond Compare 2\BC2.exe")
        {
            string directory = System.IO.Path.GetTempPath();

            // The temporary file names are fixed, so each call overwrites the files from the
            // previous call. Old is passed first and New second on the command line.
            var newFilePath = System.IO.Path.Combine(directory, "New.txt");

            using (StreamWriter sw = new StreamWriter(newFilePath))
            {

                sw.Write(newText);
                sw.Close();
            }

            var oldFilePath = System.IO.Path.Combine(directory, "Old.txt");

            using (StreamWriter sw = new StreamWriter(oldFilePath))
            {
                sw.Write(oldText);
                sw.Close();
            }

            return RunCommand(bc2Path, "\"" + oldFilePath + "\" \"" + newFilePath + "\"");
        }

        /// <summary>
        /// 通过命令行打开编辑器
        /// </summary>
        /// <param name="text"></param>
        /// <param name="editPath"></param>
        /// <returns></returns>
        public static BaseReturnModel OpenText(string text,string editPath = @"UEdit32")
        {
            // GetTempFileName creates a new empty file with a unique name, so appending writes the
            // text from the start. Files from earlier calls are left in place.
            var path = System.IO.Path.GetTempFileName();
            using (StreamWriter sw = new StreamWriter(path, true, Encoding.UTF8))
            {
                sw.Write(text);
                sw.Close();
            }

            return RunCommand(editPath,string.Format("\"{0}\"", path));
        }
        /// <summary>
        /// 处理相对路径
        /// </summary>
        /// <param name="orgStr"></param>
        /// <param name="linkPath"></param>
        /// <returns></returns>
        public static string GetAppSettingsLocalConnectString(string orgStr, string linkPath)
        {
            string newStr = orgStr;
            // Finds the first '=' followed by letters, digits, dots or whitespace, and the match
            // stops at any other character. Example: "Data Source=app.db;Version=3" with linkPath
            // "C:\data" matches "=app.db", so val is "app.db" and the result is "Data
            // Source=C:\data\app.db;Version=3".
            var re = new System.Text.RegularExpressions.Regex("=[0-9a-zA-Z.\\s]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var match = re.Match(newStr);
            if (match != null && match.Success)
            {
                var val = (match.Value.Trim('=')).Trim();
                var val2 = Path.Combine(linkPath, val);
                // Replace changes every occurrence of the value in the string, not only the
                // matched one. Without a match, the input is returned unchanged.
                return newStr.Replace(val,
                    val2);
            }
            return orgStr;
        }

        /// <summary>
        /// 获取本地数据存储目录
        /// </summary>
        /// <param name="SuffixPath"></param>
        /// <returns></returns>
        public static string GetApplicationDataPath(string SuffixPath)
        {
            try
            {

                // Returns the existing or newly created folder, or an empty string when building
                // the path or creating the folder throws.
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SuffixPath);
                if (System.IO.Directory.Exists(dir) == false)
                {
                    System.IO.Directory.CreateDirectory(dir);
                }
                return dir;
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
    }
}
