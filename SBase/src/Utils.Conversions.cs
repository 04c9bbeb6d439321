using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SBase
{
    public static partial class Utils
    {
        /// <summary>The image as PNG data in Base64, as web pages and the web service take images.</summary>
        public static string ToBase64String(this Image pImage)
        {
            using (MemoryStream lStream = new MemoryStream())
            {
                pImage.Save(lStream, ImageFormat.Png);
                return Convert.ToBase64String(lStream.ToArray());
            }
        }

        /// <summary>The image that Base64 text holds; null for empty text.</summary>
        public static Bitmap Base64StringToBitmap(this string pBase64)
        {
            if (string.IsNullOrEmpty(pBase64))
                return null;
            using (MemoryStream lStream = new MemoryStream(Convert.FromBase64String(pBase64)))
                return new Bitmap(new Bitmap(lStream));
        }

        /// <summary>The colour as HTML writes it: a name for named colours, else #RRGGBB.</summary>
        public static string ToHtmlColor(this Color pColor)
        {
            return ColorTranslator.ToHtml(pColor);
        }
    }
}
