/*
 * Renders a link as a WPF QR image with medium error correction, through PNG and BitmapFrame; a
 * null link gives null, which clears the bound image.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QRCoder;

namespace Plugin.NewPay.App.Wpf
{
    internal static class QrCode
    {
        /// <summary>
        /// Изображение QR-кода ссылки; null без ссылки
        /// </summary>
        public static ImageSource Create(string link)
        {
            if (link is null)
                return null;
            var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(link, QRCodeGenerator.ECCLevel.M)).GetGraphic(10);
            return BitmapFrame.Create(new MemoryStream(png));
        }
    }
}
