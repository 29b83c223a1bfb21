/*
 * Round-trips text through QRCode's encoder and decoder via PNG files in a per-instance temp
 * folder, and checks decoding failures for a non-image and a blank image. It also runs
 * UrlParam.Parse against a table of URLs and bare query strings, and UrlParam.GetBaseUrl against
 * one fixed Uri.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GarbeRel;
using ThoughtWorks.QRCode.Codec;
using Xunit;

namespace GarbeRel.Tests
{
    public class QRCodeUrlTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "garberel-qr-" + Guid.NewGuid().ToString("N"));

        public QRCodeUrlTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void QRCode_FileAndImageRoundTrip()
        {
            // The text mixes non-ASCII characters with query punctuation, so the round trip checks
            // both survive encoding and decoding.
            var text = "https://example.com/下载?id=7";
            var file = Path.Combine(dir, "code.png");
            Assert.True(QRCode.CreateFile(text, file).Succeed);
            var parsed = QRCode.ParseImage(file);
            Assert.True(parsed.Succeed, parsed.Message);
            Assert.Equal(text, parsed.Data);

            // The last assert shows that passing a fresh QRCodeEncoder and omitting it give images
            // of the same width for the same argument 6.
            var image = QRCode.CreateImage("scaled", 6, new QRCodeEncoder());
            Assert.True(image.Succeed);
            var imageFile = Path.Combine(dir, "scaled.png");
            image.Data.Save(imageFile, ImageFormat.Png);
            Assert.Equal("scaled", QRCode.ParseImage(imageFile).Data);
            Assert.Equal(image.Data.Width, QRCode.CreateImage("scaled", 6).Data.Width);
        }

        [Fact]
        public void QRCode_ParseUnreadableOrBlankImage_Fails()
        {
            var notImage = Path.Combine(dir, "text.png");
            File.WriteAllText(notImage, "not an image");
            var ret = QRCode.ParseImage(notImage);
            Assert.False(ret.Succeed);
            // A file that does not load as an image fails with a fixed message; a plain white
            // 60×60 image loads but holds no code.
            Assert.Equal("加载图片失败", ret.Message);

            var blank = Path.Combine(dir, "blank.png");
            using (var bitmap = new Bitmap(60, 60))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                }
                bitmap.Save(blank, ImageFormat.Png);
            }
            Assert.False(QRCode.ParseImage(blank).Succeed);
        }

        [Theory]
        [InlineData("http://a.com:8080/x/y?k=v&n=1&bad&=0", false, "http://a.com:8080", "/x/y", "/|x/|y", "k=v,n=1")]
        [InlineData("https://a.com/#/page/list?id=3%26", false, "https://a.com", "/page/list", "/|page/|list", "id=3")]
        [InlineData("a.com:81/p?x=1&x=2", false, "http://a.com:81", "/p", "/|p", "x=2")]
        [InlineData("a.com/x/y?k=v", false, "http://a.com", "/x/y", "/|x/|y", "k=v")]
        [InlineData("https://a.com/p?k=v", true, null, "/", "/", "k=v")]
        [InlineData("k=v&m=", true, null, "/", "/", "k=v,m=")]
        public void UrlParam_Parse(string input, bool isOnlyParam, string url, string absolutePath, string segments, string urlParams)
        {
            var ret = UrlParam.Parse(input, isOnlyParam);

            Assert.True(ret.Succeed, ret.Message);
            Assert.Equal(url, ret.Data.url);
            Assert.Equal(absolutePath, ret.Data.AbsolutePath);
            Assert.Equal(segments, string.Join("|", ret.Data.Segments));
            Assert.Equal(urlParams, string.Join(",", ret.Data.UrlParams.Select(p => p.Key + "=" + p.Value)));
        }

        [Fact]
        public void UrlParam_Parse_BadUrl_Fails()
        {
            // An unparsable string fails with null Data.
            var ret = UrlParam.Parse("not a url");
            Assert.False(ret.Succeed);
            Assert.Null(ret.Data);
        }

        [Theory]
        [InlineData(true, "", "https://a.com:8443/")]
        [InlineData(false, "api/v1", "https://a.com:8443/api/v1")]
        public void UrlParam_GetBaseUrl(bool isNeedLastBackslash, string path, string expected)
        {
            // Only scheme, host and port of the Uri are kept. With true and no path a trailing
            // slash is added; with false the given path is appended after a single slash.
            Assert.Equal(expected, UrlParam.GetBaseUrl(new Uri("https://a.com:8443/x/y?z=1"), isNeedLastBackslash, path));
        }
    }
}
