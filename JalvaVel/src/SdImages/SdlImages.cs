using System.Windows.Forms;

namespace SdImages
{
    /// <summary>
    /// The image list the client windows share (SdlCache.ImageList); no file fills one, so there
    /// is none.
    /// </summary>
    public class SdlImages
    {
        public ImageList ImageList { get; }
    }
}
