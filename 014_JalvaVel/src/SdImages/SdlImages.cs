using System.Windows.Forms;

namespace SdImages
{
    /// <summary>
    /// The image list the client windows share (SdlCache.ImageList).
    /// </summary>
    public class SdlImages
    {
        private readonly ImageList mImageList = new ImageList();

        public ImageList ImageList
        {
            get { return mImageList; }
        }
    }
}
