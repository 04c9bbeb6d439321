/*
 * Shows the rate rules stored for one venue, channel and pair of rate IDs in a Windows Forms
 * dialog, filtered by accommodation room type and by active or deleted state, and lets the user
 * delete the selected rule or every listed rule. The constructor points the shared service client
 * at the venue's CRS address, fills the room-type combo box and its name-to-ID map, then loads the
 * rules. loadRateRules fetches and deserializes the rule array once into mRateRules and rebuilds
 * the list view from that cache. deleteRateRules sends deletions, and for online channels
 * replacement open rules, to the service, then clears the cache and reloads. Button enablement is
 * recomputed after every list refresh and list click.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using static LANREVO.RateRule;

namespace WelroVex
{
    public partial class SuhUploadedRules : JalvaVel.FormTemplate
    {
        #region Variables...
        /// <summary>
        /// Venue record read at construction; its CRSAddress may be filled in by the constructor
        /// before being used as the service URL.
        /// </summary>
        JalvaVel.LordaliaWCF.SdlVenueInfo mActiveVenue;
        /// <summary>
        /// Maps each displayed room-type name to its product type ID; the combo box text is looked
        /// up here when filtering and when rebuilding rules for deletion, so every combo item must
        /// be a key.
        /// </summary>
        Dictionary<string, int> ProductTypeMap;
        private int mChannelID;
        private int mVenueID;
        private int mPublicRateID;
        private int mCompanyRateID;
        private int PreviousRoomTypeSelection;
        private bool mIsOwnWebsite;
        /// <summary>
        /// Cache of every rule returned by the service, active and deleted; null until the first
        /// successful fetch and reset to null after a delete so the next load fetches again.
        /// </summary>
        private Rule[] mRateRules;
        #endregion...

        #region Constructor...
        public SuhUploadedRules(int pChannelID, int pVenueID, int pPublicRateID, int pCompanyRateID, string pProductTypeName, bool pIsOwnWebsite)
        {
            mActiveVenue = JalvaVel.SdlDB.DBServer.GetActiveVenue();
            InitializeComponent();
            mIsOwnWebsite = pIsOwnWebsite;

            // A venue with no stored CRS address is given a default one by reference, so the Url
            // assignment below never receives an empty value.
            if (mActiveVenue.CRSAddress == null || mActiveVenue.CRSAddress.Length <= 0)
            {
                JalvaVel.SdlDB.DBServer.UpdateCRSAddress(ref mActiveVenue, "https://crs-services.example/crs/pms2web.asmx");
            }
            // Every later service call from this form, whether a fetch, a delete or an upload,
            // goes to this address.
            JalvaVel.SdlDB.PMS2WEB.Url = mActiveVenue.CRSAddress;
            mVenueID = pVenueID;
            mChannelID = pChannelID;
            mPublicRateID = pPublicRateID;
            mCompanyRateID = pCompanyRateID;

            // The map must exist before LoadRoomTypes fills it, and LoadRoomTypes must run before
            // loadRateRules, which reads the selected name through the map.
            ProductTypeMap = new Dictionary<string, int>();
            PreviousRoomTypeSelection = 1;

            LoadRoomTypes(pProductTypeName);
            loadRateRules();
        }
        #endregion...

        #region Helper Functions...
        /// <summary>
        /// Lists only room types that are both accommodation and active, adding each name to the
        /// combo box and its ID to ProductTypeMap.
        /// </summary>
        private void LoadRoomTypes(string pProductTypeName)
        {
            SuspendLayout();

            foreach (JalvaVel.LordaliaWCF.SdhProductType PT in JalvaVel.SdlCache.ProductTypes)
            {
                if (PT.IsAccommodation && PT.IsActive)
                {
                    cmbRoomTypes.Items.Add(PT.Name);
                    ProductTypeMap.Add(PT.Name, PT.ProductTypeID);
                }
            }
            // With no name given, the first item is selected; a name that is not in the list makes
            // IndexOf return -1, which leaves nothing selected.
            cmbRoomTypes.SelectedIndex = string.IsNullOrEmpty(pProductTypeName) ? 0 : cmbRoomTypes.Items.IndexOf(pProductTypeName);
            cmbRoomTypes.Refresh();

            ResumeLayout();
        }

        /// <summary>
        /// Rebuilds the list view for the selected room type; pIsActive true shows active rules and
        /// false shows deleted ones.
        /// </summary>
        private void loadRateRules(bool pIsActive = true)
        {
            List<ListViewItem> ListViewItems = new List<ListViewItem>();
            List<Rule> RelaventRules = new List<Rule>();

            // The service is queried only while the cache is empty, so switching room type or the
            // deleted view reuses the cached array without another call.
            if (mRateRules == null || mRateRules.Length == 0)
            {
                //Deserialize...
                byte[] DataFromDB = null;
                // The call reports success as a bool and fills DataFromDB by reference; on failure
                // mRateRules keeps its previous value.
                if (JalvaVel.SdlDB.PMS2WEB.GetVenueChannelRateRules(mVenueID, mChannelID, mPublicRateID, mCompanyRateID, ref DataFromDB))
                {
                    MemoryStream BinaryStream = new MemoryStream(DataFromDB);
                    // The Binder set here resolves the type names found in the stream during
                    // deserialization.
                    BinaryFormatter Deserializer = new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() };
                    mRateRules = (Rule[])Deserializer.Deserialize(BinaryStream);
                    BinaryStream.Close();
                }
            }

            // A failed or empty fetch still clears the list, and the buttons are updated through
            // updateListview.
            if (mRateRules == null || mRateRules.Length == 0)
            {
                updateListview(new List<ListViewItem>());
                return;
            }

            // A room type must be selected here, because the combo text has to be a key in
            // ProductTypeMap.
            int SelectedProductTypeID = ProductTypeMap[cmbRoomTypes.Text];

            foreach (Rule R in mRateRules)
            {
                if (R.ProductTypeID == SelectedProductTypeID && R.IsActive == pIsActive)
                {
                    RelaventRules.Add(R);
                }
            }

            if (RelaventRules != null && RelaventRules.Count > 0)
            {
                // Rows appear oldest-created first.
                RelaventRules = RelaventRules.OrderBy(R => R.DateCreated).ToList();

                foreach (Rule R in RelaventRules)
                {
                    ListViewItem LVCreatedByExtranet = new ListViewItem(getRuleType(R.RuleType));
                    // Tag holds RateRuleID; both delete handlers match it back against mRateRules.
                    LVCreatedByExtranet.Tag = R.RateRuleID;

                    string RuleValue = string.Empty;
                    // Rule types 0, 3 and 4 are yes/no flags: a RuleValue of 1 shows "Yes" and any
                    // other value shows "No". Other types show a number, with a unit when one is
                    // set; for example, RuleValue 3 with OffsetType "D" shows "3 Days".
                    if (R.RuleType == 0 || R.RuleType == 3 || R.RuleType == 4)
                    {
                        RuleValue = R.RuleValue == 1 ? "Yes" : "No";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(R.OffsetType))
                        {
                            RuleValue = R.RuleValue + " " + getOffsetTypeString(R.OffsetType);
                        }
                        else
                        {
                            RuleValue = R.RuleValue.ToString();
                        }
                    }
                    // Column order is type, value, from, to, created, public rate ID, company rate
                    // ID; the delete handlers read sub-items by these indexes.
                    LVCreatedByExtranet.SubItems.Add(RuleValue);
                    // The SQL minimum from-date and maximum to-date mark open-ended ranges and are
                    // shown blank.
                    LVCreatedByExtranet.SubItems.Add(R.FromDate.Date == SqlDateTime.MinValue.Value.Date ? "" : R.FromDate.ToShortDateString());
                    LVCreatedByExtranet.SubItems.Add(R.ToDate.Date == SqlDateTime.MaxValue.Value.Date ? "" : R.ToDate.ToShortDateString());
                    LVCreatedByExtranet.SubItems.Add(R.DateCreated.Date == SqlDateTime.MaxValue.Value.Date ? string.Empty : R.DateCreated.ToShortDateString());
                    LVCreatedByExtranet.SubItems.Add(R.PublicRateID.ToString());
                    LVCreatedByExtranet.SubItems.Add(R.CompanyRateID.ToString());

                    // Deleted rules are drawn in red and active rules in black.
                    LVCreatedByExtranet.ForeColor = pIsActive ? Color.Black : Color.Red;

                    ListViewItems.Add(LVCreatedByExtranet);
                }
            }

            updateListview(ListViewItems);
        }

        /// <summary>
        /// BeginUpdate and EndUpdate suppress repainting while the items are replaced; the button
        /// state is recomputed afterwards because the item count and selection have changed.
        /// </summary>
        private void updateListview(List<ListViewItem> pItems)
        {
            rateRuleListView.BeginUpdate();
            rateRuleListView.Items.Clear();
            rateRuleListView.Items.AddRange(pItems.ToArray());
            rateRuleListView.EndUpdate();
            doButtonEnabled();
        }

        /// <summary>
        /// Converts a one-letter offset unit code to a word; any other code is returned unchanged.
        /// </summary>
        private string getOffsetTypeString(string pOffsetType)
        {
            switch (pOffsetType)
            {
                case "H":
                    return "Hours";
                case "D":
                    return "Days";
                case "M":
                    return "Months";
                case "Y":
                    return "Years";
            }

            return pOffsetType;
        }

        /// <summary>
        /// Maps a rule type ID to its column label; unknown IDs give an empty string.
        /// getRuleTypeInt reverses this only for IDs 0 to 4.
        /// </summary>
        private string getRuleType(int pRuleTypeID)
        {
            switch (pRuleTypeID)
            {
                case 0:
                    return "Closed";
                case 3:
                    return "Closed On Arrival";
                case 4:
                    return "Closed On Departure";
                case 2:
                    return "Max LOS";
                case 1:
                    return "Min LOS";
                case 6:
                    return "Max Advance";
                case 5:
                    return "Min Advance";
            }

            return string.Empty;
        }
        #endregion

        #region Events...

        /// <summary>
        /// Reloads active rules for the newly chosen room type, using the cache.
        /// </summary>
        private void cmbRoomTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            loadRateRules(true);
        }

        private void cmbRoomTypes_Click(object sender, EventArgs e)
        {
            // Records the combo index at the moment the combo box is clicked.
            PreviousRoomTypeSelection = cmbRoomTypes.SelectedIndex;
        }

        //This functions is called when the buttonClose onbject is clicked...
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
            Dispose();
        }

        /// <summary>
        /// Deletes the single selected rule. While deleted rules are shown, or when nothing is
        /// loaded, the button is disabled and nothing is sent.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (ViewDeletedCheckBox.Checked || mRateRules == null || mRateRules.Length == 0)
            {
                buttonDelete.Enabled = false;
                return;
            }

            if (rateRuleListView.SelectedItems != null && rateRuleListView.SelectedItems.Count > 0)
            {
                List<Rule> DeletedRule = new List<Rule>();
                // The first cached rule whose ID equals the row's Tag is used.
                List<Rule> ExistingRule = mRateRules.Where(R => R.RateRuleID == (int)rateRuleListView.SelectedItems[0].Tag).ToList();

                if (!JalvaVel.SdlCache.ListIsNullOrEmpty(ExistingRule))
                {
                    DeletedRule.Add(ExistingRule[0]);
                }
                else
                {
                    // With no cached match, a rule is rebuilt from the row's column texts; rows
                    // whose label gives -1 from getRuleTypeInt are not added.
                    Rule R = new Rule();
                    R.ChannelID = mChannelID;
                    R.VenueID = mVenueID;
                    R.ProductTypeID = ProductTypeMap[cmbRoomTypes.Text];
                    R.FromDate = DateTime.Parse(rateRuleListView.SelectedItems[0].SubItems[2].Text);
                    R.ToDate = DateTime.Parse(rateRuleListView.SelectedItems[0].SubItems[3].Text);
                    R.RuleType = getRuleTypeInt(rateRuleListView.SelectedItems[0].SubItems[0].Text);
                    R.PublicRateID = Convert.ToInt32(rateRuleListView.SelectedItems[0].SubItems[5].Text);
                    R.CompanyRateID = Convert.ToInt32(rateRuleListView.SelectedItems[0].SubItems[6].Text);

                    if (R.RuleType >= 0)
                    {
                        string RuleValueText = rateRuleListView.SelectedItems[0].SubItems[1].Text;
                        if (R.RuleType == 0 || R.RuleType == 3 || R.RuleType == 4)
                        {
                            // Reverses the display mapping, so "Yes" becomes 1 and anything else
                            // becomes 0.
                            R.RuleValue = RuleValueText == "Yes" ? 1 : 0;
                        }
                        else
                        {
                            R.RuleValue = Convert.ToInt32(RuleValueText);
                        }

                        DeletedRule.Add(R);
                    }
                }

                if (!JalvaVel.SdlCache.ListIsNullOrEmpty(DeletedRule))
                {
                    deleteRateRules(DeletedRule);
                }
            }
        }

        /// <summary>
        /// Sends the given rules to the service for deletion, then reloads. For online channels the
        /// list is first reworked. Closed, Max LOS, Closed On Arrival, Closed On Departure and Max
        /// Advance rules with RuleValue at least 1 yield an open rule for RulesToRemoved, which has
        /// value 0, Updated false and RateRuleID -1. Such rules with value 0 and Updated false are
        /// removed from pRules. All other types pass through unchanged.
        /// </summary>
        private void deleteRateRules(List<Rule> pRules)
        {
            List<Rule> RulesToRemoved = new List<Rule>();

            if (JalvaVel.SdlCache.IsOnlineChannel(mChannelID))
            {
                // Deleting the rules to the online channel makes no sense because, for instance, if a rate rule were closed and we deleted it from the sub channel, the closed rule would no longer exist which would then be invalid. Therefore we need to add open
                // rate rules to close that previously open rule, then remove the closed rule from the online channel. Or just not remove the rule from the channel.
                // Therefore we will delete those rules that have been created locally, between Lordalia and the online channel. For rules that have been created externally we will simply delete the channel rule.
                for (int RuleIndex = 0; RuleIndex < pRules.Count; RuleIndex++)
                {
                    Rule NewRuleToRemoveExistingRule = new Rule();
                    switch (pRules[RuleIndex].RuleType)
                    {
                        case (int)RateRuleType.Closed:
                        case (int)RateRuleType.MaxLOS:
                        case (int)RateRuleType.ClosedOnArrival:
                        case (int)RateRuleType.ClosedOnDeparture:
                        case (int)RateRuleType.MaxAdvance:
                            {
                                if (pRules[RuleIndex].RuleValue >= 1)
                                {
                                    // These rules tend to be closeable rules. Since their RuleValue is >= 1, they relate to an "closed" state and therefore needs to re-created as a closing rule as it cannot be removed from the channel's RateRules.
                                    NewRuleToRemoveExistingRule = pRules[RuleIndex];
                                    NewRuleToRemoveExistingRule.RuleValue = 0; // Indicates an "open" state.
                                    NewRuleToRemoveExistingRule.Updated = false;
                                    NewRuleToRemoveExistingRule.RateRuleID = -1; // Indicates a new rule
                                    RulesToRemoved.Add(NewRuleToRemoveExistingRule);
                                }
                                else if (!pRules[RuleIndex].Updated)
                                {
                                    // Rules where value is 0 are normal an do not need to be marked (this filters out the override values). If Updated = false, the rule is created externally and can therefore be safely removed from the channel
                                    pRules.Remove(pRules[RuleIndex]);
                                    // Remove shifts later items down by one, so the index steps
                                    // back; without this the rule after a removed one would be
                                    // skipped.
                                    RuleIndex--;
                                }
                            }
                            break;
                    }
                }

                // Confirmation is asked only when there is both something to delete and something
                // to upload; answering No stops before any service call.
                if (!JalvaVel.SdlCache.ListIsNullOrEmpty(RulesToRemoved) && !JalvaVel.SdlCache.ListIsNullOrEmpty(pRules))
                {
                    if (MessageBox.Show("This will create new rate rule(s) that will upload to selected channel in order to remove existing rules.\n\nContinue?", "Lordalia", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                    {
                        return;
                    }
                }
            }

            byte[] ByteStream = null;
            // Serialization is done only for a non-empty list; an empty list leaves ByteStream
            // null, and the check below then skips DeleteRateRules.
            if (!JalvaVel.SdlCache.ListIsNullOrEmpty(pRules))
            {
                MemoryStream BinaryStream = new MemoryStream();
                BinaryFormatter Serializer = new BinaryFormatter();
                Serializer.Serialize(BinaryStream, pRules);
                BinaryStream.Close();
                // MemoryStream.ToArray still returns the written bytes after the stream is closed.
                ByteStream = BinaryStream.ToArray();
            }
            // If the service reports failure, nothing is uploaded and the list is left as it was.
            if (JalvaVel.SdlCache.ListIsNullOrEmpty(pRules) || JalvaVel.SdlDB.PMS2WEB.DeleteRateRules(ByteStream, mIsOwnWebsite)) //I've added the list null check because of the non operational rule, if a rule does not have an operation it gets removed from the serialized array.
            {
                //Update the changed rules...
                if (!JalvaVel.SdlCache.ListIsNullOrEmpty(RulesToRemoved))
                {
                    ByteStream = null;
                    using (var BinaryStream = new MemoryStream())
                    {
                        BinaryFormatter Serializer = new BinaryFormatter();
                        Serializer.Serialize(BinaryStream, RulesToRemoved);
                        ByteStream = BinaryStream.ToArray();
                    }

                    // The open replacement rules are uploaded only after the delete step has
                    // succeeded.
                    JalvaVel.SdlDB.PMS2WEB.UploadRateRules(ByteStream);
                }

                // Clearing the cache forces a fresh fetch; the reload shows active rules.
                mRateRules = null;
                loadRateRules();
            }
        }

        /// <summary>
        /// Maps a column label back to its rule type ID, returning -1 for any other text, including
        /// the Max and Min Advance labels.
        /// </summary>
        private int getRuleTypeInt(string pRuleText)
        {
            switch (pRuleText)
            {
                case "Closed":
                    return 0;

                case "Closed On Arrival":
                    return 3;

                case "Closed On Departure":
                    return 4;

                case "Max LOS":
                    return 2;

                case "Min LOS":
                    return 1;
            }

            return -1;
        }

        /// <summary>
        /// Deletes every row currently shown, which is limited to the selected room type, using the
        /// same rule lookup and rebuild as the single delete.
        /// </summary>
        private void buttonDeleteAll_Click(object sender, EventArgs e)
        {
            if (ViewDeletedCheckBox.Checked || mRateRules == null || mRateRules.Length == 0)
            {
                buttonDeleteAll.Enabled = false;
                return;
            }

            if (rateRuleListView.Items != null && rateRuleListView.Items.Count > 0)
            {
                List<Rule> DeletedRule = new List<Rule>();

                foreach (ListViewItem Item in rateRuleListView.Items)
                {
                    List<Rule> ExistingRule = mRateRules.Where(R => R.RateRuleID == (int)Item.Tag).ToList();

                    if (!JalvaVel.SdlCache.ListIsNullOrEmpty(ExistingRule))
                    {
                        DeletedRule.Add(ExistingRule[0]);
                    }
                    else
                    {
                        Rule R = new Rule();
                        R.ChannelID = mChannelID;
                        R.VenueID = mVenueID;
                        R.ProductTypeID = ProductTypeMap[cmbRoomTypes.Text];
                        R.FromDate = Convert.ToDateTime(Item.SubItems[2].Text);
                        R.ToDate = Convert.ToDateTime(Item.SubItems[3].Text);
                        R.RuleType = getRuleTypeInt(Item.SubItems[0].Text);
                        R.PublicRateID = Convert.ToInt32(Item.SubItems[5].Text);
                        R.CompanyRateID = Convert.ToInt32(Item.SubItems[6].Text);

                        if (R.RuleType >= 0)
                        {
                            string RuleValueText = Item.SubItems[1].Text;
                            if (R.RuleType == 0 || R.RuleType == 3 || R.RuleType == 4)
                            {
                                R.RuleValue = RuleValueText == "Yes" ? 1 : 0;
                            }
                            else
                            {
                                R.RuleValue = Convert.ToInt32(RuleValueText);
                            }
                            DeletedRule.Add(R);
                        }
                    }
                }

                if (!JalvaVel.SdlCache.ListIsNullOrEmpty(DeletedRule))
                {
                    deleteRateRules(DeletedRule);
                }
            }
        }

        private void rateRuleListView_Click(object sender, EventArgs e)
        {
            doButtonEnabled();
        }

        private void ViewDeletedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            loadRateRules(!ViewDeletedCheckBox.Checked);
        }

        /// <summary>
        /// Both buttons are off while deleted rules are shown; otherwise Delete needs exactly one
        /// selected row and Delete All needs at least one row.
        /// </summary>
        private void doButtonEnabled()
        {
            if (ViewDeletedCheckBox.Checked)
            {
                buttonDelete.Enabled = buttonDeleteAll.Enabled = false;
                return;
            }
            buttonDelete.Enabled = rateRuleListView.SelectedItems.Count == 1;
            buttonDeleteAll.Enabled = rateRuleListView.Items.Count > 0;
        }
        #endregion
    }
}
