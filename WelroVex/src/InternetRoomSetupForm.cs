/*
 * Edits the web listing data of one WebRoomType: description, child policy, facilities, smoking
 * flag, floor size and bed setups. The constructor copies values from the given room type and
 * loads the full facility catalogue from SdlDB.DBServer. It then fills the text boxes, the sorted
 * checked list and the bed grid. Save validates the floor size and the grid rows, stores the
 * edited values in the fields behind the public properties, sets DialogResult.OK and closes.
 * Facilities, SelectedFacilities, RoomTypeSetup, Smoking and FloorSize are backed by static
 * fields, so every instance shares them and they keep their values after the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Callers read the edited values through the properties after the form has returned
    /// DialogResult.OK, which only buttonSave_Click sets.
    /// </summary>
    public class InternetRoomSetupForm : FormTemplate
    {

        /// <summary>
        /// The constructor never seeds this from the room type, so it stays "" until Save copies
        /// the trimmed description box into it.
        /// </summary>
        public string ProductTypeDescription 
        { 
            get { return mProductTypeDescription; } 
            set { mProductTypeDescription = value; } 
        }

        public string ChildPolicy
        {
            get { return mChildPolicy; }
            set { mChildPolicy = value; }
        }

        /// <summary>
        /// Holds the whole facility catalogue fetched in the constructor, not just this room's
        /// facilities; getSelectedFacilities maps checked list text back to entries here.
        /// </summary>
        public List<WebRoomType.RoomTypeFacility> Facilities
        {
            get { return mFacilities; }
            set { mFacilities = value; }
        }

        /// <summary>
        /// Stays null, or keeps the value from an earlier form, until Save replaces it with the
        /// checked entries.
        /// </summary>
        public List<WebRoomType.RoomTypeFacility> SelectedFacilities
        {
            get { return mSelectedFacilities; }
            set { mSelectedFacilities = value; }
        }

        /// <summary>
        /// Starts as the room type's own BedSetups list reference. Save overwrites it with the grid
        /// result before checking for errors, so a failed validation leaves it null.
        /// </summary>
        public List<WebRoomType.RoomTypeBedSetup> RoomTypeSetup
        {
            get { return mRoomTypeSetup; }
            set { mRoomTypeSetup = value; }
        }

        public bool Smoking
        {
            get { return mSmoking; }
            set { mSmoking = value; }
        }

        /// <summary>
        /// Save parses into the backing field directly, and double.TryParse writes 0 on failure, so
        /// an invalid entry leaves this at 0 while the form stays open.
        /// </summary>
        public double FloorSize
        {
            get { return mFloorSize; }
            set { mFloorSize = value; }
        }

        string mProductTypeDescription = "";
        string mChildPolicy = "";

        /// <summary>
        /// Stays null when the database is inactive, because the constructor returns before
        /// assigning it.
        /// </summary>
        WebRoomType mRoomType;
        /// <summary>
        /// These statics are shared by all instances of the form, so opening a second form
        /// overwrites what the previous one left behind.
        /// </summary>
        static List<WebRoomType.RoomTypeFacility> mFacilities;
        static List<WebRoomType.RoomTypeFacility> mSelectedFacilities;
        static List<WebRoomType.RoomTypeBedSetup> mRoomTypeSetup;
        static bool mSmoking = false;
        static double mFloorSize = 0.0;
        private IContainer components;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.TextBox textBoxRoomType;
        private System.Windows.Forms.Label labelRoomType;
        private System.Windows.Forms.GroupBox groupBoxAmenities;
        private System.Windows.Forms.GroupBox groupBoxChildrenPolicy;
        private System.Windows.Forms.RichTextBox richTextBoxChildrenPolicy;
        private System.Windows.Forms.GroupBox groupBoxDescription;
        private System.Windows.Forms.RichTextBox richTextBoxDescription;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.CheckedListBox checkedListBoxFacilities;
        private System.Windows.Forms.Button buttonUnCheckAll;
        private System.Windows.Forms.Label labelRoomSize;
        private System.Windows.Forms.TextBox textBoxSize;
        private System.Windows.Forms.CheckBox checkBoxSmoking;
        private System.Windows.Forms.GroupBox groupBoxBedSetup;
        private System.Windows.Forms.Button buttonAddBedSetup;
        private System.Windows.Forms.DataGridView dataGridViewSetupBeds;
        private System.Windows.Forms.Button buttonRemoveBedSetup;
        private System.Windows.Forms.DataGridViewComboBoxColumn Bed;
        private System.Windows.Forms.DataGridViewTextBoxColumn Persons;
        private System.Windows.Forms.DataGridViewTextBoxColumn Quantity;
        private System.Windows.Forms.DataGridViewTextBoxColumn SubRoomNo;
        private System.Windows.Forms.DataGridViewComboBoxColumn SubRoomType;
        private System.Windows.Forms.DataGridViewComboBoxColumn PrivateBathroom;


        public InternetRoomSetupForm( WebRoomType pRoomType )
        {
            InitializeComponent();

            // Without an active database the form shows its empty controls and loads no data.
            if (!SdlDB.Active) return;

            mRoomType = pRoomType;
            // Only the reference is kept here; populateDataGridView filters this list by
            // ProductTypeID when it fills the grid.
            mRoomTypeSetup = mRoomType.BedSetups;
            mFloorSize = mRoomType.FloorSize;
            textBoxSize.Text = mFloorSize.ToString();
            // Chained assignment sets both the static field and the checkbox from the room type in
            // one step.
            checkBoxSmoking.Checked = mSmoking = mRoomType.Smoking;
            // Must run before populateDataFields, because populateFacilitiesView returns without
            // adding items when mFacilities is null.
            mFacilities = SdlDB.DBServer.GetAllRoomTypeFacilities();
            populateDataFields();
            populateDataGridView();
        }

        private void populateDataFields()
        {
            textBoxRoomType.Text = mRoomType.ProductTypeName;
            richTextBoxDescription.Text = mRoomType.ProductTypeDescription;
            richTextBoxChildrenPolicy.Text = mRoomType.ChildPolicy;

            populateFacilitiesView();
        }

        /// <summary>
        /// Rebuilds the grid from mRoomTypeSetup, adding only setups whose ProductTypeID matches
        /// this room type. Cell order follows the designer columns: Bed, Persons, Quantity,
        /// SubRoomNo, SubRoomType, PrivateBathroom.
        /// </summary>
        private void populateDataGridView()
        {
            dataGridViewSetupBeds.Rows.Clear();

            // When bed setups are not allowed, the grid stays empty and both buttons are disabled.
            // Save will then store an empty list in RoomTypeSetup.
            if (!canUploadBedSetups(mRoomType.BookingComRoomTypeID))
            {
                buttonAddBedSetup.Enabled = buttonRemoveBedSetup.Enabled = false;
                return;
            }

            if (mRoomTypeSetup != null && mRoomTypeSetup.Count > 0)
            {
                for (int i = 0; i < mRoomTypeSetup.Count; i++)
                {
                    if (mRoomTypeSetup[i].ProductTypeID == mRoomType.ProductTypeID)
                    {
                        // PrivateBathroom is written as "Yes" or "No" so it matches the two items
                        // of that combo column, which getRoomTypeBedSetups reads back.
                        dataGridViewSetupBeds.Rows.Add
                            (
                            mRoomTypeSetup[i].Description,
                            mRoomTypeSetup[i].Pax,
                            mRoomTypeSetup[i].Quantity,
                            mRoomTypeSetup[i].SubRoomNo,
                            mRoomTypeSetup[i].SubRoomType,
                            mRoomTypeSetup[i].PrivateBathroom ? "Yes" : "No"
                            );
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for the IDs listed in the cases (1, 5, 27, 28, 29, 31, 32); any other
        /// value, such as 30, returns false.
        /// </summary>
        private static bool canUploadBedSetups(int bookingComRoomTypeID)
        {
            switch (bookingComRoomTypeID)
            {
                case 1:
                    return true;
                case 5:
                    return true;
                case 27:
                    return true;
                case 28:
                    return true;
                case 29:
                    return true;
                case 31:
                    return true;
                case 32:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Adds one item per catalogue facility, checked when its RoomTypeFacilityID appears in the
        /// room type's Facilities. Items are added by Description text, and the list box has Sorted
        /// set, so item indices do not follow mFacilities order.
        /// </summary>
        private void populateFacilitiesView()
        {
            if (mFacilities == null) return;

            bool isChecked;

            foreach (WebRoomType.RoomTypeFacility facility in mFacilities)
            {
                isChecked = false;
                // A null or empty room facility list leaves every item unchecked.
                if (mRoomType.Facilities != null && mRoomType.Facilities.Count > 0)
                {
                    foreach (WebRoomType.RoomTypeFacility selectedFacility in mRoomType.Facilities)
                    {
                        if (selectedFacility.RoomTypeFacilityID == facility.RoomTypeFacilityID)
                        {
                            isChecked = true;
                            break;
                        }
                    }
                }

                checkedListBoxFacilities.Items.Add(facility.Description,
                    isChecked ? CheckState.Checked : CheckState.Unchecked);
            }
        }

        /// <summary>
        /// Maps each checked item's text back to the first catalogue entry with the same
        /// Description. Matching is by text because sorting breaks any index correspondence, and
        /// two facilities with the same description both resolve to the first one.
        /// </summary>
        private List<WebRoomType.RoomTypeFacility> getSelectedFacilities()
        {
            List<WebRoomType.RoomTypeFacility> list = new List<WebRoomType.RoomTypeFacility>();

            // With nothing checked, the result is an empty list rather than null.
            if (checkedListBoxFacilities.CheckedItems.Count > 0)
            {
                for (int i = 0; i < checkedListBoxFacilities.CheckedItems.Count; i++)
                {
                    for (int j = 0; j < mFacilities.Count; j++)
                    {
                        if (mFacilities[j].Description == checkedListBoxFacilities.CheckedItems[i].ToString())
                        {
                            list.Add(mFacilities[j]);
                            break;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Turns each grid row into a RoomTypeBedSetup by reading cells by index (0 bed, 1 persons,
        /// 2 quantity, 3 sub room no, 4 sub room type, 5 private bathroom). It stops at the first
        /// invalid row, returning null with a message in pErrorMessage. An empty message means
        /// success.
        /// </summary>
        private List<WebRoomType.RoomTypeBedSetup> getRoomTypeBedSetups( out string pErrorMessage )
        {
            pErrorMessage = string.Empty;
            List<WebRoomType.RoomTypeBedSetup> list = new List<WebRoomType.RoomTypeBedSetup>();
            try
            {
                if (dataGridViewSetupBeds.Rows != null && dataGridViewSetupBeds.Rows.Count > 0)
                {
                    for (int i = 0; i < dataGridViewSetupBeds.Rows.Count; i++)
                    {
                        WebRoomType.RoomTypeBedSetup bedSetup;
                        bedSetup = new WebRoomType.RoomTypeBedSetup();
                        bedSetup.ProductTypeID = mRoomType.ProductTypeID;


                        // The sub room type is checked first because the later error messages name
                        // it, and the Bathroom branch depends on it.
                        if (dataGridViewSetupBeds.Rows[i].Cells[4].Value != null && !string.IsNullOrEmpty(dataGridViewSetupBeds.Rows[i].Cells[4].Value.ToString()))
                        {
                            bedSetup.SubRoomType = dataGridViewSetupBeds.Rows[i].Cells[4].Value.ToString();
                        }
                        else
                        {
                            pErrorMessage = pErrorMessage + "Specify sub room type for all room setups";
                            return null;
                        }
                        int val;
                        // "Bathroom" matches the SubRoomType combo item exactly. Bathroom rows
                        // skip the bed and persons cells and get Pax 0 with an empty description.
                        if (bedSetup.SubRoomType == "Bathroom")
                        {
                            bedSetup.Pax = 0;
                            bedSetup.Description = string.Empty;
                        }
                        else
                        {
                            if (dataGridViewSetupBeds.Rows[i].Cells[0].Value != null && !string.IsNullOrEmpty(dataGridViewSetupBeds.Rows[i].Cells[0].Value.ToString()))
                            {
                                bedSetup.Description = dataGridViewSetupBeds.Rows[i].Cells[0].Value.ToString();
                            }
                            else
                            {
                                pErrorMessage = pErrorMessage + "bed type not specified for " + bedSetup.SubRoomType;
                                return null;
                            }
                            // Persons must parse as an int. For example, "2" gives Pax 2, while
                            // "two" or an empty cell returns null with the occupancy message.
                            if (dataGridViewSetupBeds.Rows[i].Cells[1].Value != null && !string.IsNullOrEmpty(dataGridViewSetupBeds.Rows[i].Cells[1].Value.ToString()) && int.TryParse(dataGridViewSetupBeds.Rows[i].Cells[1].Value.ToString(), out val))
                            {
                                bedSetup.Pax = val;
                            }
                            else
                            {
                                pErrorMessage = pErrorMessage + "occupancy  not specified for " + bedSetup.SubRoomType;
                                return null;
                            }
                        }
                        if (dataGridViewSetupBeds.Rows[i].Cells[2].Value != null && !string.IsNullOrEmpty(dataGridViewSetupBeds.Rows[i].Cells[2].Value.ToString()) && int.TryParse(dataGridViewSetupBeds.Rows[i].Cells[2].Value.ToString(), out val))
                        {
                            bedSetup.Quantity = val;
                        }
                        else
                        {
                            pErrorMessage = pErrorMessage + "quantity not specified for " + bedSetup.SubRoomType;
                            return null;
                        }
                        // Only a null cell is rejected here, so the empty string placed by the Add
                        // button passes as a sub room number.
                        if (dataGridViewSetupBeds.Rows[i].Cells[3].Value != null)
                        {
                            bedSetup.SubRoomNo = dataGridViewSetupBeds.Rows[i].Cells[3].Value.ToString();
                        }
                        else
                        {
                            pErrorMessage = pErrorMessage + "Sub room numbers  not specified for " + bedSetup.SubRoomType;
                            return null;
                        }
                        // Any value other than the exact text "Yes", including an empty cell,
                        // gives false.
                        bedSetup.PrivateBathroom = dataGridViewSetupBeds.Rows[i].Cells[5].Value != null && dataGridViewSetupBeds.Rows[i].Cells[5].Value.ToString() == "Yes";
                        list.Add(bedSetup);
                    }
                    // Every pair of rows sharing a SubRoomNo must share a SubRoomType. For
                    // example, rows ("1", Bedroom) and ("1", Bathroom) fail with "...for sub room
                    // 1". Comparing a row with itself always matches.
                    if (list != null && list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            for (int j = 0; j < list.Count; j++)
                            {
                                if (list[i].SubRoomNo == list[j].SubRoomNo)
                                {
                                    if (list[i].SubRoomType != list[j].SubRoomType)
                                    {
                                        pErrorMessage = pErrorMessage + "sub room types does not match for sub room " + list[i].SubRoomNo;
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the list built so far is returned with an empty message, so
                // Save treats it as success.
                SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }
            return list;
        }

        /// <summary>
        /// Validation runs in order: floor size, then the bed grid. Either failure shows a message
        /// and keeps the form open, but the fields already assigned keep their new values. Text
        /// fields, facilities and the smoking flag are captured only after both checks pass.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (!double.TryParse(textBoxSize.Text, out mFloorSize))
            {
                MessageBox.Show("Enter a valid value for room FloorSize", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            
            string errorMessage = string.Empty;
            mRoomTypeSetup = getRoomTypeBedSetups(out errorMessage);
            // The error text, not a null result, decides failure here.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            mProductTypeDescription = richTextBoxDescription.Text.Trim();
            mChildPolicy = richTextBoxChildrenPolicy.Text.Trim();

            mSelectedFacilities = getSelectedFacilities();

            mSmoking = checkBoxSmoking.Checked;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes without copying any edits and without setting DialogResult to OK.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonUnCheckAll_Click(object sender, EventArgs e)
        {
            // Unchecks every item by index; the selected facilities are only read from these check
            // states when Save runs.
            for (int i = 0; i < checkedListBoxFacilities.Items.Count; i++)
            {
                checkedListBoxFacilities.SetItemCheckState(i, CheckState.Unchecked);
            }
        }

        private void buttonAddBedSetup_Click(object sender, EventArgs e)
        {
            // Adds a blank row whose six values match the six columns, with "No" as the default
            // for PrivateBathroom. The grid has AllowUserToAddRows off, so this button is the only
            // way to add rows.
            dataGridViewSetupBeds.Rows.Add("", "", "", "", "", "No");
        }

        private void buttonRemoveBedSetup_Click(object sender, EventArgs e)
        {
            try
            {
                // Both guards only show an information box; nothing is removed unless at least one
                // whole row is selected.
                if (dataGridViewSetupBeds.Rows == null || dataGridViewSetupBeds.Rows.Count < 1)
                {
                    MessageBox.Show(this, "No bed setups to remove !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (dataGridViewSetupBeds.SelectedRows.Count < 1)
                {
                    MessageBox.Show(this, "First Select a bed setup !", "Lordalia", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Walks the selection from the last index down, so each removal only affects
                // indices that were already visited.
                for (int i = dataGridViewSetupBeds.SelectedRows.Count - 1; i >= 0; i--)
                {
                    dataGridViewSetupBeds.Rows.Remove((dataGridViewSetupBeds.SelectedRows[i]));
                }
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.Error);
            }     
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The column order added to dataGridViewSetupBeds defines the cell indices 0 to 5 used by
        /// populateDataGridView and getRoomTypeBedSetups. The SubRoomType and PrivateBathroom item
        /// texts are compared literally in code.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelMain = new System.Windows.Forms.Panel();
            this.labelRoomSize = new System.Windows.Forms.Label();
            this.textBoxSize = new System.Windows.Forms.TextBox();
            this.checkBoxSmoking = new System.Windows.Forms.CheckBox();
            this.groupBoxBedSetup = new System.Windows.Forms.GroupBox();
            this.buttonRemoveBedSetup = new System.Windows.Forms.Button();
            this.buttonAddBedSetup = new System.Windows.Forms.Button();
            this.dataGridViewSetupBeds = new System.Windows.Forms.DataGridView();
            this.buttonUnCheckAll = new System.Windows.Forms.Button();
            this.groupBoxAmenities = new System.Windows.Forms.GroupBox();
            this.checkedListBoxFacilities = new System.Windows.Forms.CheckedListBox();
            this.groupBoxChildrenPolicy = new System.Windows.Forms.GroupBox();
            this.richTextBoxChildrenPolicy = new System.Windows.Forms.RichTextBox();
            this.groupBoxDescription = new System.Windows.Forms.GroupBox();
            this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.textBoxRoomType = new System.Windows.Forms.TextBox();
            this.labelRoomType = new System.Windows.Forms.Label();
            this.Bed = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Persons = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Quantity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SubRoomNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SubRoomType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.PrivateBathroom = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.panelMain.SuspendLayout();
            this.groupBoxBedSetup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSetupBeds)).BeginInit();
            this.groupBoxAmenities.SuspendLayout();
            this.groupBoxChildrenPolicy.SuspendLayout();
            this.groupBoxDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMain.AutoSize = true;
            this.panelMain.Controls.Add(this.labelRoomSize);
            this.panelMain.Controls.Add(this.textBoxSize);
            this.panelMain.Controls.Add(this.checkBoxSmoking);
            this.panelMain.Controls.Add(this.groupBoxBedSetup);
            this.panelMain.Controls.Add(this.buttonUnCheckAll);
            this.panelMain.Controls.Add(this.groupBoxAmenities);
            this.panelMain.Controls.Add(this.groupBoxChildrenPolicy);
            this.panelMain.Controls.Add(this.groupBoxDescription);
            this.panelMain.Controls.Add(this.buttonClose);
            this.panelMain.Controls.Add(this.buttonSave);
            this.panelMain.Controls.Add(this.textBoxRoomType);
            this.panelMain.Controls.Add(this.labelRoomType);
            this.panelMain.Location = new System.Drawing.Point(12, 12);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(1003, 682);
            this.panelMain.TabIndex = 1;
            // 
            // labelRoomSize
            // 
            this.labelRoomSize.AutoSize = true;
            this.labelRoomSize.Location = new System.Drawing.Point(352, 9);
            this.labelRoomSize.Name = "labelRoomSize";
            this.labelRoomSize.Size = new System.Drawing.Size(47, 13);
            this.labelRoomSize.TabIndex = 13;
            this.labelRoomSize.Text = "Size (m²)";
            // 
            // textBoxSize
            // 
            this.textBoxSize.Location = new System.Drawing.Point(410, 5);
            this.textBoxSize.Name = "textBoxSize";
            this.textBoxSize.Size = new System.Drawing.Size(100, 20);
            this.textBoxSize.TabIndex = 12;
            // 
            // checkBoxSmoking
            // 
            this.checkBoxSmoking.AutoSize = true;
            this.checkBoxSmoking.Location = new System.Drawing.Point(279, 8);
            this.checkBoxSmoking.Name = "checkBoxSmoking";
            this.checkBoxSmoking.Size = new System.Drawing.Size(67, 17);
            this.checkBoxSmoking.TabIndex = 11;
            this.checkBoxSmoking.Text = "Smoking";
            this.checkBoxSmoking.UseVisualStyleBackColor = true;
            // 
            // groupBoxBedSetup
            // 
            this.groupBoxBedSetup.Controls.Add(this.buttonRemoveBedSetup);
            this.groupBoxBedSetup.Controls.Add(this.buttonAddBedSetup);
            this.groupBoxBedSetup.Controls.Add(this.dataGridViewSetupBeds);
            this.groupBoxBedSetup.Location = new System.Drawing.Point(15, 354);
            this.groupBoxBedSetup.Name = "groupBoxBedSetup";
            this.groupBoxBedSetup.Size = new System.Drawing.Size(445, 292);
            this.groupBoxBedSetup.TabIndex = 0;
            this.groupBoxBedSetup.TabStop = false;
            this.groupBoxBedSetup.Text = "Bed Setup";
            // 
            // buttonRemoveBedSetup
            // 
            this.buttonRemoveBedSetup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRemoveBedSetup.Location = new System.Drawing.Point(297, 263);
            this.buttonRemoveBedSetup.Name = "buttonRemoveBedSetup";
            this.buttonRemoveBedSetup.Size = new System.Drawing.Size(68, 23);
            this.buttonRemoveBedSetup.TabIndex = 181;
            this.buttonRemoveBedSetup.Text = "Remove";
            this.buttonRemoveBedSetup.UseVisualStyleBackColor = true;
            this.buttonRemoveBedSetup.Click += new System.EventHandler(this.buttonRemoveBedSetup_Click);
            // 
            // buttonAddBedSetup
            // 
            this.buttonAddBedSetup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAddBedSetup.Location = new System.Drawing.Point(371, 263);
            this.buttonAddBedSetup.Name = "buttonAddBedSetup";
            this.buttonAddBedSetup.Size = new System.Drawing.Size(68, 23);
            this.buttonAddBedSetup.TabIndex = 180;
            this.buttonAddBedSetup.Text = "Add";
            this.buttonAddBedSetup.UseVisualStyleBackColor = true;
            this.buttonAddBedSetup.Click += new System.EventHandler(this.buttonAddBedSetup_Click);
            // 
            // dataGridViewSetupBeds
            // 
            this.dataGridViewSetupBeds.AllowUserToAddRows = false;
            this.dataGridViewSetupBeds.AllowUserToDeleteRows = false;
            this.dataGridViewSetupBeds.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewSetupBeds.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridViewSetupBeds.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewSetupBeds.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSetupBeds.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Bed,
            this.Persons,
            this.Quantity,
            this.SubRoomNo,
            this.SubRoomType,
            this.PrivateBathroom});
            this.dataGridViewSetupBeds.Location = new System.Drawing.Point(6, 19);
            this.dataGridViewSetupBeds.Name = "dataGridViewSetupBeds";
            this.dataGridViewSetupBeds.Size = new System.Drawing.Size(433, 238);
            this.dataGridViewSetupBeds.TabIndex = 179;
            // 
            // buttonUnCheckAll
            // 
            this.buttonUnCheckAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonUnCheckAll.Location = new System.Drawing.Point(9, 329);
            this.buttonUnCheckAll.Name = "buttonUnCheckAll";
            this.buttonUnCheckAll.Size = new System.Drawing.Size(97, 23);
            this.buttonUnCheckAll.TabIndex = 10;
            this.buttonUnCheckAll.Text = "Un-check All";
            this.buttonUnCheckAll.UseVisualStyleBackColor = true;
            this.buttonUnCheckAll.Click += new System.EventHandler(this.buttonUnCheckAll_Click);
            // 
            // groupBoxAmenities
            // 
            this.groupBoxAmenities.Controls.Add(this.checkedListBoxFacilities);
            this.groupBoxAmenities.Location = new System.Drawing.Point(3, 31);
            this.groupBoxAmenities.Name = "groupBoxAmenities";
            this.groupBoxAmenities.Size = new System.Drawing.Size(997, 292);
            this.groupBoxAmenities.TabIndex = 9;
            this.groupBoxAmenities.TabStop = false;
            this.groupBoxAmenities.Text = "Amenities";
            // 
            // checkedListBoxFacilities
            // 
            this.checkedListBoxFacilities.ColumnWidth = 250;
            this.checkedListBoxFacilities.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.checkedListBoxFacilities.FormattingEnabled = true;
            this.checkedListBoxFacilities.Location = new System.Drawing.Point(6, 19);
            this.checkedListBoxFacilities.MultiColumn = true;
            this.checkedListBoxFacilities.Name = "checkedListBoxFacilities";
            this.checkedListBoxFacilities.Size = new System.Drawing.Size(983, 259);
            this.checkedListBoxFacilities.Sorted = true;
            this.checkedListBoxFacilities.TabIndex = 1;
            // 
            // groupBoxChildrenPolicy
            // 
            this.groupBoxChildrenPolicy.Controls.Add(this.richTextBoxChildrenPolicy);
            this.groupBoxChildrenPolicy.Location = new System.Drawing.Point(732, 354);
            this.groupBoxChildrenPolicy.Name = "groupBoxChildrenPolicy";
            this.groupBoxChildrenPolicy.Size = new System.Drawing.Size(260, 296);
            this.groupBoxChildrenPolicy.TabIndex = 8;
            this.groupBoxChildrenPolicy.TabStop = false;
            this.groupBoxChildrenPolicy.Text = "Children Policy";
            // 
            // richTextBoxChildrenPolicy
            // 
            this.richTextBoxChildrenPolicy.Location = new System.Drawing.Point(9, 19);
            this.richTextBoxChildrenPolicy.Name = "richTextBoxChildrenPolicy";
            this.richTextBoxChildrenPolicy.Size = new System.Drawing.Size(244, 271);
            this.richTextBoxChildrenPolicy.TabIndex = 1;
            this.richTextBoxChildrenPolicy.Text = "";
            // 
            // groupBoxDescription
            // 
            this.groupBoxDescription.Controls.Add(this.richTextBoxDescription);
            this.groupBoxDescription.Location = new System.Drawing.Point(466, 354);
            this.groupBoxDescription.Name = "groupBoxDescription";
            this.groupBoxDescription.Size = new System.Drawing.Size(260, 296);
            this.groupBoxDescription.TabIndex = 7;
            this.groupBoxDescription.TabStop = false;
            this.groupBoxDescription.Text = "Description";
            // 
            // richTextBoxDescription
            // 
            this.richTextBoxDescription.Location = new System.Drawing.Point(9, 19);
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.Size = new System.Drawing.Size(244, 271);
            this.richTextBoxDescription.TabIndex = 0;
            this.richTextBoxDescription.Text = "";
            // 
            // buttonClose
            // 
            this.buttonClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonClose.Location = new System.Drawing.Point(895, 656);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(97, 23);
            this.buttonClose.TabIndex = 6;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSave.Location = new System.Drawing.Point(792, 656);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(97, 23);
            this.buttonSave.TabIndex = 5;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // textBoxRoomType
            // 
            this.textBoxRoomType.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxRoomType.Enabled = false;
            this.textBoxRoomType.Location = new System.Drawing.Point(83, 5);
            this.textBoxRoomType.Name = "textBoxRoomType";
            this.textBoxRoomType.Size = new System.Drawing.Size(190, 20);
            this.textBoxRoomType.TabIndex = 0;
            // 
            // labelRoomType
            // 
            this.labelRoomType.AutoSize = true;
            this.labelRoomType.Location = new System.Drawing.Point(12, 8);
            this.labelRoomType.Name = "labelRoomType";
            this.labelRoomType.Size = new System.Drawing.Size(65, 13);
            this.labelRoomType.TabIndex = 0;
            this.labelRoomType.Text = "RoomType :";
            // 
            // Bed
            // 
            this.Bed.HeaderText = "Bed";
            this.Bed.Items.AddRange(new object[] {
            "Single",
            "Twin",
            "Double",
            "Large Double",
            "Extra Large Double",
            "Futon Mat",
            "Sofa Bed",
            "Bunk Bed"});
            this.Bed.Name = "Bed";
            this.Bed.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Bed.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Bed.Width = 50;
            // 
            // Persons
            // 
            this.Persons.HeaderText = "Persons";
            this.Persons.Name = "Persons";
            this.Persons.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Persons.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Persons.Width = 50;
            // 
            // Quantity
            // 
            this.Quantity.HeaderText = "Quantity";
            this.Quantity.Name = "Quantity";
            this.Quantity.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Quantity.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Quantity.Width = 50;
            // 
            // SubRoomNo
            // 
            this.SubRoomNo.HeaderText = "Sub Room No";
            this.SubRoomNo.Name = "SubRoomNo";
            this.SubRoomNo.Width = 82;
            // 
            // SubRoomType
            // 
            this.SubRoomType.HeaderText = "Sub Room Type";
            this.SubRoomType.Items.AddRange(new object[] {
            "Bedroom",
            "Living room",
            "Bathroom"});
            this.SubRoomType.Name = "SubRoomType";
            this.SubRoomType.Width = 80;
            // 
            // PrivateBathroom
            // 
            this.PrivateBathroom.HeaderText = "Private Bathroom";
            this.PrivateBathroom.Items.AddRange(new object[] {
            "Yes",
            "No"});
            this.PrivateBathroom.Name = "PrivateBathroom";
            this.PrivateBathroom.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.PrivateBathroom.Width = 80;
            // 
            // InternetRoomSetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 705);
            this.Controls.Add(this.panelMain);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1024, 736);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1024, 736);
            this.Name = "InternetRoomSetupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Room Setup";
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.groupBoxBedSetup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSetupBeds)).EndInit();
            this.groupBoxAmenities.ResumeLayout(false);
            this.groupBoxChildrenPolicy.ResumeLayout(false);
            this.groupBoxDescription.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
