using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    // The form's own state that its other pieces use.
    public partial class SuhVenueForm : FormTemplate
    {
        private List<Structs.ComboStruct> mZapperCurrencies;
        private Enums.SkinTypes mOriginalSkin;

        // The images chosen on the form; null means none (a stored one is then deleted on OK).
        private Bitmap mLogoImage, mMapImage, mBrochureImage, mWatermarkImage;
        // The picture box the image menu was opened on, and which image it shows.
        private PictureBox mPictureBox;
        private imageType mImageType;

        // Raised while the form changes its own check boxes.
        private bool mIgnore;
        private DataView mReplicationDataView;
        private SuhCalndrRefreshFunc callerRefreshFunc;
    }
}
