// Stand-in for ThoughtWorks.QRCode.Codec.QRCodeDecoder (library not served): the members
// GarbeRel.QRCode calls, handing the decoding on to ZXing.Net.
using System;
using System.Collections.Generic;
using System.Text;
using ThoughtWorks.QRCode.Codec.Data;
using ZXing;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeDecoder
    {
        /// <summary>
        /// Reads the QR code in the image, byte segments read with the given encoding.
        /// Throws when the image holds no readable QR code.
        /// </summary>
        public string decode(QRCodeImage qrCodeImage, Encoding encoding)
        {
            var reader = new BarcodeReader();
            reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
            reader.Options.TryHarder = true;
            reader.Options.CharacterSet = encoding.WebName;
            var result = reader.Decode(qrCodeImage.Bitmap);
            if (result == null)
            {
                throw new InvalidOperationException("No QR code found in the image.");
            }
            return result.Text;
        }
    }
}
