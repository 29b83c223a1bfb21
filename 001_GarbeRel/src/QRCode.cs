/*
 * Creates QR code images from text and reads text back from QR code image files, using the
 * ThoughtWorks encoder and decoder. CreateFile builds on CreateImage, saves the bitmap, and
 * disposes it whether or not saving succeeds. ParseImage loads the image through ImageHelper and
 * decodes a copy of it. Each method reports errors as a failed result rather than throwing.
 */
using System;
using System.Text;
using ThoughtWorks.QRCode.Codec;
using ThoughtWorks.QRCode.Codec.Data;
using System.Drawing;

namespace GarbeRel
{
    public class QRCode
    {
        /// <summary>
        /// An encoder passed in by the caller is changed in place: its scale is overwritten with
        /// the scale argument, which also affects later uses of that encoder. Success is true only
        /// when Encode returns a bitmap, and the caller owns that bitmap and must dispose it.
        /// </summary>
        public static BaseReturnModel<Bitmap> CreateImage(string text, int scale = 1, QRCodeEncoder qrCodeEncoder = null)
        {
            try
            {
                // With no encoder given, byte mode, version 0 and level L are used, and scale is
                // applied only above one, so the default keeps the encoder's own default scale.
                // Scale is always set on an encoder the caller passes in.
                if (qrCodeEncoder == null)
                {
                    qrCodeEncoder = new QRCodeEncoder();
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    qrCodeEncoder.QRCodeVersion = 0;

                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
                    if (scale > 1)
                    {
                        qrCodeEncoder.QRCodeScale = scale;
                    }
                }
                else
                {
                    qrCodeEncoder.QRCodeScale = scale;
                }
                Bitmap img = qrCodeEncoder.Encode(text);
                return new BaseReturnModel<Bitmap>(img != null, img == null ? "生成失败" : "生成成功", img);
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<Bitmap>(false, ex.Message, null);
            }
        }

        public static BaseReturnModel CreateFile(string text, string imgFileName, int scale = 1, QRCodeEncoder qrCodeEncoder = null)
        {
            // A failed creation passes its message through unchanged, and there is no bitmap to
            // dispose.
            var ret = CreateImage(text, scale, qrCodeEncoder);
            if (ret.Succeed == false)
            {
                return new BaseReturnModel(false, ret.Message);
            }
            try
            {
                ret.Data.Save(imgFileName);
                // Not reached when Save throws; the catch disposes the bitmap on that path.
                ret.Data.Dispose();
                return new BaseReturnModel(true, string.Empty);
            }
            catch (Exception ex)
            {
                ret.Data.Dispose();
                return new BaseReturnModel(false, ex.Message);
            }
        }

        /// <summary>
        /// Returns the text decoded with the given encoding, or a failure with an empty string when
        /// loading or decoding fails. The using blocks dispose both the loaded bitmap and its copy
        /// before the result is returned.
        /// </summary>
        public static BaseReturnModel<string> ParseImage(string imageFilePath, Encoding encoding)
        {
            try
            {
                QRCodeDecoder qrCodeDecoder = new QRCodeDecoder();
                using (var bitmap = ImageHelper.LoadImage(imageFilePath, false))
                {
                    if (bitmap == null)
                    {
                        return new BaseReturnModel<string>(false, "加载图片失败", string.Empty);
                    }
                    using (var copy = new Bitmap(bitmap))
                    {
                        // Decoding runs on the copy, wrapped for the decoder, not on the loaded
                        // bitmap itself.
                        var content = qrCodeDecoder.decode(new QRCodeBitmapImage(copy), encoding);
                        return new BaseReturnModel<string>(true, string.Empty, content);
                    }
                }
            }
            catch (Exception ex)
            {
                return new BaseReturnModel<string>(false, ex.Message, string.Empty);
            }
        }

        /// <summary>
        /// Decodes the image content as UTF-8.
        /// </summary>
        public static BaseReturnModel<string> ParseImage(string imageFilePath)
        {
            return ParseImage(imageFilePath, Encoding.UTF8);
        }
    }
}
