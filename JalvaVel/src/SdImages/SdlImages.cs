using System.Windows.Forms;

namespace SdImages
{
    /// <summary>
    /// The image list the client windows share (SdlCache.ImageList); nothing sets it, so it
    /// is null.
    /// </summary>
    public class SdlImages
    {
        public ImageList ImageList { get; }
    }
}
