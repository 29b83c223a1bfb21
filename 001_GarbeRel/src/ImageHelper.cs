/*
 * Loads an image from disk and returns null on any error instead of throwing.
 */
using System.Drawing;
using System.IO;

namespace GarbeRel
{
    public class ImageHelper
    {
        /// <summary>
        /// 加载图片，失败返回 null；lockFile 为 false 时先读入内存，不占用文件
        /// </summary>
        public static Image LoadImage(string path, bool lockFile)
        {
            try
            {
                if (lockFile)
                {
                    return Image.FromFile(path);
                }
                using (var stream = new MemoryStream(File.ReadAllBytes(path)))
                using (var image = Image.FromStream(stream))
                {
                    // Copying into a new Bitmap lets the stream and the decoded image be disposed
                    // here while the returned image stays usable.
                    return new Bitmap(image);
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
