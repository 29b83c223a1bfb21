// Stand-in for ThoughtWorks.QRCode.Codec.Data.QRCodeImage and QRCodeBitmapImage (library not
// served): the image the decoder reads.
using System.Drawing;

namespace ThoughtWorks.QRCode.Codec.Data
{
    public interface QRCodeImage
    {
        Bitmap Bitmap { get; }
    }

    public class QRCodeBitmapImage : QRCodeImage
    {
        public QRCodeBitmapImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
