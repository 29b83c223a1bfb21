/*
 * File-system helpers for unique names, path pieces, size text, reading and writing, recursive
 * listing, copying, moving, downloading, and checking a file's type from its first bytes. The
 * unique-name overloads build on GetOnlyOneFileName. The listing methods filter the tree collected
 * by the recursive GetAllImpl, and Copy hands directories to the recursive DirectoryCopy. Methods
 * returning BaseReturnModel catch exceptions and return the message. SaveFile, GetAllPath,
 * GetRealFileExtension and the path-piece helpers let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace GarbeRel
{
    public class FileM
    {
        /// <summary>
        /// 获取不存在文件名
        /// </summary>
        /// <param name="fullFile"></param>
        /// <returns></returns>
        public static string GetOnlyOneFileName(string fullFile)
        {
            int i = 1;
            var file = new FileInfo(fullFile);

            var directory = System.IO.Path.GetDirectoryName(fullFile);
            string fileName = System.IO.Path.GetFileNameWithoutExtension(fullFile);
            var extension = file.Extension;

            var candidate = fullFile;
            var name = System.IO.Path.GetFileName(fullFile);
            while (true)
            {
                if (System.IO.File.Exists(candidate) || Directory.Exists(candidate))
                {
                    // The counter is always added to the original base name, never to the previous
                    // candidate, so names do not grow into "a(1)(2)".
                    name = string.Format("{0}({1}){2}", fileName, i, extension);
                    candidate = System.IO.Path.Combine(directory, name);
                    i++;
                }
                else
                {
                    break;
                }
            }
            return name;
        }
        public static string GetOnlyOneFileName(string path, string file)
        {
            return GetOnlyOneFileName(System.IO.Path.Combine(path, file));
        }
        /// <summary>
        /// Joins the free name back onto the input's directory to give a full path.
        /// </summary>
        public static string GetOnlyOneFileFullName(string fullFile)
        {
            string path = System.IO.Path.GetDirectoryName(fullFile);
            var ret = GetOnlyOneFileName(fullFile);
            return System.IO.Path.Combine(path, ret);
        }

        public static string GetOnlyOneFileFullName(string path, string file)
        {
            return GetOnlyOneFileFullName(System.IO.Path.Combine(path, file));
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        /// <param name="destFile"></param>
        /// <param name="srcFile"></param>
        /// <returns></returns>
        public static bool DownloadHttpFile(string destFile, string srcFile)
        {
            using (var client = new System.Net.WebClient())
            {
                try
                {
                    client.DownloadFile(srcFile, destFile);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public static string GetFilePath(string fileFullPath)
        {
            var file = new FileInfo(fileFullPath);
            return file.DirectoryName;
        }

        /// <summary>
        /// For an existing directory, it returns the last folder name by cutting off the parent's
        /// full path, and isNeedExt is not applied. A directory with no parent gives an empty
        /// string. For anything else, it returns the file name, optionally cut at the last dot, so
        /// "a.tar.gz" without its extension becomes "a.tar".
        /// </summary>
        public static string GetFileName(string fileFullPath, bool isNeedExt = true)
        {
            if (Directory.Exists(fileFullPath))
            {
                // Trailing backslashes are removed first. Otherwise GetParent of "C:\x\" would
                // return "C:\x" itself and the cut would leave an empty name.
                fileFullPath = fileFullPath.TrimEnd('\\');
                var parent = System.IO.Directory.GetParent(fileFullPath);
                if (parent == null)
                {
                    return string.Empty;
                }
                return fileFullPath.Substring(parent.FullName.Length, fileFullPath.Length - parent.FullName.Length).Trim('\\');
            }
            var file = new FileInfo(fileFullPath);
            var fileName = file.Name.Trim('\\');
            if (isNeedExt == false)
            {
                int lastDotIndex = fileName.LastIndexOf(".");
                if (lastDotIndex >= 0)
                {
                    fileName = fileName.Substring(0, lastDotIndex);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Extension is the text from the last dot onward, so "a.tar.gz" gives ".gz", or "gz" when
        /// isContainDot is false. A name without a dot gives an empty string.
        /// </summary>
        public static string GetFileExt(string fileName, bool isContainDot = true)
        {
            if (string.IsNullOrEmpty(fileName)) { return string.Empty; }
            var file = new FileInfo(fileName);
            string ext = file.Extension;
            if (!isContainDot && ext.Length > 0)
            {
                if (ext[0] == '.')
                {
                    ext = ext.Substring(1);
                }

            }
            return ext;
        }

        /// <summary>
        /// Divides by 1024 up to three times, keeps the last unit reached, and formats with two
        /// decimals. For example, 1536 gives "1.50KB" and 3145728 gives "3.00MB". Sizes of 1024 GB
        /// or more stay in GB, and lengths below 1024 give the fixed text "0Bit".
        /// </summary>
        public static string FormatFileSizeString(long length)
        {
            string result = "0Bit";
            double size = length;
            if (size >= 1024)
            {
                size = size / 1024;
                result = string.Format("{0}KB", size.ToString("0.00"));
            }
            if (size >= 1024)
            {
                size = size / 1024;
                result = string.Format("{0}MB", size.ToString("0.00"));
            }
            if (size >= 1024)
            {
                size = size / 1024;
                result = string.Format("{0}GB", size.ToString("0.00"));
            }
            return result;
        }

        /// <summary>
        /// Returns -1 both for a missing file and when reading the length throws, so a real empty
        /// file (length 0) can be told apart from a failure.
        /// </summary>
        public static long GetFileLength(string filePath)
        {
            if (File.Exists(filePath) == false)    //判断文件是否存
            { return -1; }
            try
            {
                var file = new System.IO.FileInfo(filePath);
                return file.Length;

            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 文件保存
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="value"></param>
        /// <param name="encoding"></param>
        public static void SaveFile(string filePath, string value, Encoding encoding)
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream, encoding))
                    streamWriter.Write(value);
            }
        }
        /// <summary>
        /// 如果是文件，值为true,否则是文件夹，为false
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<Tuple<string, bool>> GetAllPath(string path)
        {
            List<Tuple<string, bool>> paths = new List<Tuple<string, bool>>();
            GetAllImpl(path, paths);
            return paths;
        }
        public static List<string> GetDirectories(string path)
        {
            // The result includes the starting folder itself as its first entry.
            var list = GetAllPath(path);

            return list.Where(e => e.Item2 == false).Select(e => e.Item1).ToList();
        }

        public static List<string> GetFiles(string path)
        {
            var list = GetAllPath(path);

            return list.Where(e => e.Item2 == true).Select(e => e.Item1).ToList();
        }

        private static void GetAllImpl(string path, List<Tuple<string, bool>> paths)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            paths.Add(new Tuple<string, bool>(path, false));
            foreach (var f in dir.GetFiles())
            {
                paths.Add(new Tuple<string, bool>(f.FullName, true));
            }
            foreach (var f in dir.GetDirectories())
            {
                GetAllImpl(f.FullName, paths);
            }
        }

        /// <summary>
        /// A file is copied with File.Copy, and a folder is copied recursively with all its
        /// subfolders. When overwrite is false, an existing target file fails the call.
        /// </summary>
        public static BaseReturnModel Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            try
            {
                if (File.Exists(sourceFileName))
                {
                    File.Copy(sourceFileName, destFileName, overwrite);
                    return new BaseReturnModel(true, string.Empty);
                }
                else if (Directory.Exists(sourceFileName))
                {
                    // With overwrite false, the first existing target file throws, and the catch
                    // below returns its message. Files already copied stay at the destination.
                    return DirectoryCopy(sourceFileName, destFileName, true, overwrite);
                }
                return new BaseReturnModel(false, "对应路径下不存在要拷贝的数据");
            }
            catch (Exception ex)
            {
                return new BaseReturnModel(false, ex.Message);
            }
        }

        /// <summary>
        /// Moves a file or a whole folder. A path that is neither returns a failure with the same
        /// message text that Copy uses.
        /// </summary>
        public static BaseReturnModel Move(string sourceFileName, string destFileName)
        {
            try
            {
                if (File.Exists(sourceFileName))
                {
                    File.Move(sourceFileName, destFileName);
                    return new BaseReturnModel(true, string.Empty);
                }
                else if (Directory.Exists(sourceFileName))
                {
                    Directory.Move(sourceFileName, destFileName);
                    return new BaseReturnModel(true, string.Empty);
                }
                return new BaseReturnModel(false, "对应路径下不存在要拷贝的数据");
            }
            catch (Exception ex)
            {
                return new BaseReturnModel(false, ex.Message);
            }
        }

        /// <summary>
        /// Copies the files of one folder, then recurses into each subfolder with the matching
        /// destination path, creating destination folders as needed. Files already in the
        /// destination that are not in the source are kept.
        /// </summary>
        private static BaseReturnModel DirectoryCopy(
            string sourceDirName, string destDirName, bool copySubDirs, bool overwrite)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the source directory does not exist, return a failure.
            if (!dir.Exists)
            {
                return new BaseReturnModel(false, "对应路径下不存在要拷贝的数据");
            }

            // If the destination directory does not exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }


            // Get the file contents of the directory to copy.
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                // Create the path to the new copy of the file.
                string temppath = Path.Combine(destDirName, file.Name);

                // Copy the file.
                file.CopyTo(temppath, overwrite);
            }

            // If copySubDirs is true, copy the subdirectories.
            if (copySubDirs)
            {

                foreach (DirectoryInfo subdir in dirs)
                {
                    // Create the subdirectory.
                    string temppath = Path.Combine(destDirName, subdir.Name);

                    // Copy the subdirectories.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs, overwrite);
                }
            }
            return new BaseReturnModel(true, string.Empty);
        }

        /// <summary>
        /// A StreamReader given only a path reads as UTF-8 unless a byte-order mark names another
        /// encoding. On failure, the data is an empty string.
        /// </summary>
        public static BaseReturnModel<string> ReadFile(string filePath)
        {
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    var data = reader.ReadToEnd();
                    reader.Close();
                    reader.Dispose();
                    return new BaseReturnModel<string>(true, string.Empty, data);
                }
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<string>(false, ex.Message, string.Empty);
            }
        }

        /// <summary>
        /// With append false the file's content is replaced. With append true the text is added to
        /// the end, and the file is created if it is missing.
        /// </summary>
        public static BaseReturnModel WriteFile(string filePath, string value, Encoding encoding, bool append=false)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(filePath, append, encoding))
                {
                    writer.Write(value);
                    writer.Close();
                    writer.Dispose();
                    return new BaseReturnModel(true, string.Empty);
                }
            }
            catch (Exception ex)
            {
                return new BaseReturnModel(false, ex.Message);
            }
        }
        /// <summary>
        /// Shorthand that writes UTF-8 text and replaces the file's content.
        /// </summary>
        public static BaseReturnModel WriteFile(string filePath, string value)
        {
            return WriteFile(filePath, value, Encoding.UTF8, false);
        }

        /// <summary>
        /// 获取文件实际值
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetRealFileExtension(string filePath)
        {
            if (System.IO.File.Exists(filePath) == false)
            {
                return null;
            }

            System.IO.FileStream fileReader = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            System.IO.BinaryReader byteReader = new BinaryReader(fileReader);
            string fileclass = "";
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    fileclass += byteReader.ReadByte().ToString();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closing the BinaryReader also closes the FileStream under it, so the file is
                // released before the comparisons.
                byteReader.Close();
            }
            if (fileclass == "255216")  //255216对应jpg,根据实验测得
            { return "jpg"; }

            if (fileclass == "13780")   //png
            { return "png"; }
            if (fileclass == "6677")    //bmp
            { return "bmp"; }
            if (fileclass == "3780")    //pdf
            { return "pdf"; }

            if (fileclass == "8075")    //docx
            { return "docx"; }
            if (fileclass == "208207")    //doc
            { return "doc"; }


            return null;
        }
    }
}
