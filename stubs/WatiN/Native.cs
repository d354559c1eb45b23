// Stand-in for the parts of WatiN outside WatiN.Core's element model that the code names:
// NativeMethods.WindowShowStyle, CaptureWebPage (writes a blank JPEG: no renderer is rebuilt), and
// the namespaces the code only imports.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace WatiN.Core.Native.Windows
{
    public static class NativeMethods
    {
        public enum WindowShowStyle : uint
        {
            ShowMaximized = 3
        }
    }
}

namespace WatiN.Core.UtilityClasses
{
    public class CaptureWebPage
    {
        public enum ImageCodecs { Jpeg }

        private readonly DomContainer _domContainer;

        public CaptureWebPage(DomContainer domContainer)
        {
            _domContainer = domContainer;
        }

        /// <summary>Writes a blank 1024x768 page image (a JPEG at the given quality) to the stream.</summary>
        public void CaptureWebPageToFile(Stream stream, ImageCodecs imageCodec, bool writeUrl, bool showGuides, int scalePercentage, int quality)
        {
            using (Bitmap bitmap = new Bitmap(1024, 768))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap)) graphics.Clear(Color.White);
                ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                bitmap.Save(stream, jpeg, parameters);
            }
        }
    }
}

namespace WatiN.Core.Interfaces
{
    internal class NamespaceMarker { }
}

namespace WatiN.Core.Native
{
    internal class NamespaceMarker { }
}

namespace WatiN.Core.DialogHandlers
{
    internal class NamespaceMarker { }
}
