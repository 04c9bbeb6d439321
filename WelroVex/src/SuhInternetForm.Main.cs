/*
 * Sets up the venue's internet channel screens from two sources: the local database for room
 * types, and the booking service for channels and products, which arrive as byte arrays read by a
 * BinaryFormatter whose ServiceDataBinder throws on any type outside its allowed set. The
 * constructor first points the data service at the venue's central address, then binds the rate
 * columns, then loads channels only for a registered venue, then lists room types. mRulesGrid
 * remembers which channel grid was last entered, so the rules button works on that grid's current
 * row. Room type edits are written into the list item's own WebRoomType, uploaded, and the list is
 * reloaded only on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using LANREVO;
using SdlDB = JalvaVel.SdlDB;

namespace WelroVex
{
    /// <summary>
    /// The venue's internet channels: the rate each channel sells (uploaded by buttonRate_Click,
    /// SuhInternetForm.cs), the rules uploaded for a channel's rates (SuhUploadedRules) and the
    /// web details of each room type (InternetRoomSetupForm).
    /// </summary>
    public partial class SuhInternetForm
    {
        /// <summary>
        /// Read once in the constructor: its CRSAddress becomes the service URL and its CRSActive
        /// flag decides whether channels are loaded.
        /// </summary>
        private SdlVenueInfo mActiveVenue;
        /// <summary>
        /// Shared by every loader; each load makes a new stream and formatter, so nothing carries
        /// over between calls.
        /// </summary>
        private MemoryStream memStream;
        private BinaryFormatter binFormatter;
        private List<SdlProduct> mWebProducts;
        /// <summary>
        /// Null until a grid raises Enter; while null the rules button does nothing.
        /// </summary>
        private DataGridView mRulesGrid;

        public SuhInternetForm()
        {
            InitializeComponent();

            mActiveVenue = SdlDB.DBServer.GetActiveVenue();
            // Must come before loadChannels, whose service call uses this URL.
            SdlDB.PMS2WEB.Url = mActiveVenue.CRSAddress;

            foreach (DataGridViewComboBoxColumn lvColumn in new DataGridViewComboBoxColumn[] { SelectRate, OwSelectRate, OwCompanyRate })
            {
                // All three rate columns share the cached rate list, so a cell value must be a
                // RateNameID in that list; rateValue keeps it that way.
                lvColumn.DataSource = SdlCache.RateNames;
                lvColumn.ValueMember = "RateNameID";
                lvColumn.DisplayMember = "Name";
            }
            // The channels stand on the booking service only for a venue registered there.
            if (mActiveVenue.CRSActive)
                loadChannels();
            loadRoomTypes();
        }

        /// <summary>
        /// Fills the channel grids from the venue's channels on the booking service. The
        /// own-website channel takes four rows, one per public and company rate pair.
        /// </summary>
        private void loadChannels()
        {
            byte[] lvData = null;
            // A failed call, a null array or an empty one all leave both grids empty.
            if (!SdlDB.PMS2WEB.DownloadVenueChannels(SdlCache.ActiveVenueID, ref lvData) || lvData == null || lvData.Length == 0)
                return;

            memStream = new MemoryStream(lvData);
            binFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
            // Nothing here catches a SerializationException from the binder, so it leaves the
            // constructor.
            VenueChannelInfo[] lvChannels = (VenueChannelInfo[])binFormatter.Deserialize(memStream);
            memStream.Close();

            foreach (VenueChannelInfo item in lvChannels)
            {
                SdlVenueChannel lvVC = item.mVenueChannel;
                // Every other channel sells a single rate, so it takes one row.
                if (!item.mChannel.OwnWebsiteChannel)
                {
                    dataGridViewSetupChannels.Rows.Add(item.mChannel.ChannelID, item.mChannel.Name, rateValue(lvVC.RateNameID), lvVC.CurrencySymbol);
                    continue;
                }
                // All four rows repeat the same ChannelID, so row 0 alone identifies the channel
                // for uploadRate.
                dataGridViewOwnWebsiteChannel.Rows.Add(item.mChannel.ChannelID, item.mChannel.Name, rateValue(lvVC.RateNameID), lvVC.IncludedPriceText, rateValue(lvVC.CompanyRateNameID), lvVC.CompanyIncludedPriceText, lvVC.CurrencySymbol);
                dataGridViewOwnWebsiteChannel.Rows.Add(item.mChannel.ChannelID, item.mChannel.Name, rateValue(lvVC.RateNameID2), lvVC.IncludedPriceText2, rateValue(lvVC.CompanyRateNameID2), lvVC.CompanyIncludedPriceText2, lvVC.CurrencySymbol);
                dataGridViewOwnWebsiteChannel.Rows.Add(item.mChannel.ChannelID, item.mChannel.Name, rateValue(lvVC.RateNameID3), lvVC.IncludedPriceText3, rateValue(lvVC.CompanyRateNameID3), lvVC.CompanyIncludedPriceText3, lvVC.CurrencySymbol);
                dataGridViewOwnWebsiteChannel.Rows.Add(item.mChannel.ChannelID, item.mChannel.Name, rateValue(lvVC.RateNameID4), lvVC.IncludedPriceText4, rateValue(lvVC.CompanyRateNameID4), lvVC.CompanyIncludedPriceText4, lvVC.CurrencySymbol);
            }
        }

        // A rate the rate list does not hold is left unselected.
        private object rateValue(int pRateNameID)
        {
            // A null rather than an unknown ID leaves the combo cell blank.
            if (SdlCache.RateNames.Exists(r => r.RateNameID == pRateNameID))
                return pRateNameID;
            return null;
        }

        private void loadRoomTypes()
        {
            listViewRoomTypes.Items.Clear();
            foreach (WebRoomType item in SdlDB.DBServer.GetWebRoomTypes(SdlCache.ActiveVenueID))
            {
                ListViewItem lvItem = new ListViewItem(new string[] { item.ProductTypeName, item.ProductTypeDescription });
                // The edit button reads this object back from the Tag, so the list item and the
                // edited room type are one object.
                lvItem.Tag = item;
                listViewRoomTypes.Items.Add(lvItem);
            }
        }

        /// <summary>The venue's products on the booking service, for the package extras check.</summary>
        private void loadProductsFromWeb()
        {
            // Replaced on each call, so a failed download leaves an empty list rather than an
            // earlier one.
            mWebProducts = new List<SdlProduct>();
            byte[] lvData = null;
            if (SdlDB.PMS2WEB.DownloadVenueProducts(SdlCache.ActiveVenueID, ref lvData) && lvData != null && lvData.Length > 0)
            {
                memStream = new MemoryStream(lvData);
                binFormatter = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                mWebProducts.AddRange((SdlProduct[])binFormatter.Deserialize(memStream));
                memStream.Close();
            }
        }

        /// <summary>Sends the rate's month rates to the channel through the data service.</summary>
        private bool uploadRate(int pRateNameID, int pChannelID)
        {
            // An empty own-website grid gives false. Example: own-website channel 7 and pChannelID
            // 7 gives true; pChannelID 3 gives false.
            bool lvOwnWebsite = dataGridViewOwnWebsiteChannel.RowCount > 0 && Convert.ToInt32(dataGridViewOwnWebsiteChannel.Rows[0].Cells["OwChannelID"].Value) == pChannelID;
            return SdlDB.DBServer.UploadRateInfo(pRateNameID, pChannelID, lvOwnWebsite, SdlCache.ActiveUserID);
        }

        private void doEnable(bool pEnable)
        {
            tabControlInternet.Enabled = pEnable;
            // A false argument locks the tabs and shows the wait cursor during long service calls.
            Cursor = pEnable ? Cursors.Default : Cursors.WaitCursor;
        }

        private void dataGridViewChannels_Enter(object sender, EventArgs e)
        {
            mRulesGrid = (DataGridView)sender;
        }

        /// <summary>Opens the rules uploaded for the chosen channel row's rates.</summary>
        private void buttonRules_Click(object sender, EventArgs e)
        {
            if (mRulesGrid == null || mRulesGrid.CurrentRow == null)
                return;

            DataGridViewRow lvRow = mRulesGrid.CurrentRow;
            SuhUploadedRules lvRules;
            // Own-website rows pass their own company rate and true; other channels take the
            // venue's default rate as company rate and pass false. Convert.ToInt32 of a blank
            // (null) cell gives 0.
            if (mRulesGrid == dataGridViewOwnWebsiteChannel)
                lvRules = new SuhUploadedRules(Convert.ToInt32(lvRow.Cells["OwChannelID"].Value), SdlCache.ActiveVenueID, Convert.ToInt32(lvRow.Cells["OwSelectRate"].Value), Convert.ToInt32(lvRow.Cells["OwCompanyRate"].Value), "", true);
            else
                lvRules = new SuhUploadedRules(Convert.ToInt32(lvRow.Cells["ChannelID"].Value), SdlCache.ActiveVenueID, Convert.ToInt32(lvRow.Cells["SelectRate"].Value), SdlCache.ActiveVenueDefaultRateNameID, "", false);
            lvRules.ShowDialog(this);
        }

        /// <summary>Edits the chosen room type's web details and uploads them.</summary>
        private void buttonRoomType_Click(object sender, EventArgs e)
        {
            if (listViewRoomTypes.SelectedItems.Count == 0)
                return;

            WebRoomType lvRoomType = (WebRoomType)listViewRoomTypes.SelectedItems[0].Tag;
            using (InternetRoomSetupForm lvSetup = new InternetRoomSetupForm(lvRoomType))
            {
                // On cancel the room type object is left untouched.
                if (lvSetup.ShowDialog(this) != DialogResult.OK)
                    return;

                // These writes change the listed object itself, so after a failed upload the list
                // keeps the edits until it is next reloaded.
                lvRoomType.ProductTypeDescription = lvSetup.ProductTypeDescription;
                lvRoomType.ChildPolicy = lvSetup.ChildPolicy;
                lvRoomType.Facilities = lvSetup.SelectedFacilities;
                lvRoomType.BedSetups = lvSetup.RoomTypeSetup;
                lvRoomType.Smoking = lvSetup.Smoking;
                lvRoomType.FloorSize = lvSetup.FloorSize;
            }

            string lvMessage;
            // A successful upload rereads the room types from the database; a failure shows the
            // message the call returned.
            if (SdlDB.DBServer.UploadRoomTypeInfo(out lvMessage, lvRoomType, new Structs.RoomTypeImageStruct()))
                loadRoomTypes();
            else
                MessageBox.Show(this, lvMessage, "Result", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
