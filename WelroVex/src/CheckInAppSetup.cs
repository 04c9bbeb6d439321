/*
 * Edits the active venue's check-in app settings: three authorisation texts, an
 * ignore-arrival-date flag, and per-field Display and Enforce ticks in a grid. The constructor
 * loads the venue, binds the text boxes to it and builds the grid; when grid binding completes, a
 * handler fills the tick cells from mFieldDataList. On OK the flag is copied, the venue is saved,
 * the grid ticks are copied back into mFieldDataList and saved, and SdlCache.ResetVenue is called.
 * Grid row i and mFieldDataList[i] must describe the same field, because every handler pairs them
 * by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Data.SqlTypes;
using System.Windows.Forms;


using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    public partial class CheckInAppSetup : FormTemplate
    {
        #region attributes

        /// <summary>
        /// Field settings sorted by DisplayOrder; list index i matches grid row i.
        /// </summary>
        private List<SdlVenueInfo.CheckInAppFieldsData> mFieldDataList;
        /// <summary>
        /// Target of the text box bindings, so typed text flows into it before OK saves it.
        /// </summary>
        private JalvaVel.LordaliaWCF.SdlVenueInfo mActiveVenue;
        #endregion



        public CheckInAppSetup()
        {
            InitializeComponent();
            // With the database inactive, no OK/Cancel or binding handlers are attached,
            // mActiveVenue stays null and the grid stays empty.
            if (!SdlDB.Active)
            {
                return;
            }

            this.FennolioOkCancel.mOKFunc += OK_Clicked;
            this.FennolioOkCancel.mCancelFunc += Cancel_Clicked;

            // Attached before populateGuestRegistrationFormGridView sets DataSource, so the tick
            // cells are filled when that binding completes.
            guestRegFormDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(setGuestFormCheckBocValues);

            mActiveVenue = SdlDB.DBServer.GetActiveVenue();

            mFieldDataList = new List<SdlVenueInfo.CheckInAppFieldsData>();

            // With the default update mode, Binding writes Text back to mActiveVenue when the box
            // is validated, so OK_Clicked needs no explicit copy of the texts.
            IndemnityRichTextBox.DataBindings.Add(new Binding("Text", mActiveVenue, "IndemnityText"));
            PersonalAuthRichTextBox.DataBindings.Add(new Binding("Text", mActiveVenue, "PersonalInfoAuthText"));
            MarketingAuthRichTextBox.DataBindings.Add(new Binding("Text", mActiveVenue, "MarketingAuthText"));
            // Not data-bound; OK_Clicked copies the checked state back.
            checkBoxIgnoreDates.Checked = mActiveVenue.IgnoreDatesOnCheckInAppSearch;

            populateGuestRegistrationFormGridView();
        }

        #region  Guest Registration form stuff

        private void populateGuestRegistrationFormGridView()
        {

            // These two unbound columns exist before DataSource is set, so they hold indexes 0 and
            // 1 and the generated text column lands at index 2, which is the index the rest of the
            // form uses for the label.
            DataGridViewCheckBoxColumn Display = new DataGridViewCheckBoxColumn();
            Display.HeaderText = "Display";
            Display.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            Display.Width = 50;


            DataGridViewCheckBoxColumn Enforce = new DataGridViewCheckBoxColumn();
            Enforce.HeaderText = "Enforce";
            Enforce.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            Enforce.Width = 50;

            guestRegFormDataGridView.Columns.Add(Display);
            guestRegFormDataGridView.Columns.Add(Enforce);

            DataTable dt = new DataTable();
            dt.Columns.Add("Guest Registration Detail");
            String DisplayText = "";


            // Sorting happens before rows are added, so table row i describes mFieldDataList[i].
            mFieldDataList = SdlDB.DBServer.GetCheckInAppFieldsData();
            mFieldDataList = mFieldDataList.OrderBy(F => F.DisplayOrder).ToList();

            for (var i = 0; i < mFieldDataList.Count; i++)
            {
                // Description is the default label.
                DisplayText = mFieldDataList[i].Description;

                // get contact label from cache as this might need to be used to display the text and is always the most up to date

                if (mFieldDataList[i].CheckInFieldID == 10)
                {
                    DisplayText = SdlCache.ActiveVenueContactText1;
                }
                else if (mFieldDataList[i].CheckInFieldID == 11)
                {
                    DisplayText = SdlCache.ActiveVenueContactText2;
                }


                dt.Rows.Add(DisplayText);
            }


            guestRegFormDataGridView.DataSource = dt;
            guestRegFormDataGridView.Columns[2].ReadOnly = true;
            guestRegFormDataGridView.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
            guestRegFormDataGridView.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            guestRegFormDataGridView.Columns[2].Width = 150;


            // Height is every row's height plus the header height plus 2, so all rows show without
            // scrolling; width starts from the column widths 50 + 50 + 150 = 250.
            guestRegFormDataGridView.Height = guestRegFormDataGridView.Rows.GetRowsHeight(DataGridViewElementStates.None) + guestRegFormDataGridView.ColumnHeadersHeight + 2;
            guestRegFormDataGridView.Width = guestRegFormDataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.None) + guestRegFormDataGridView.RowHeadersWidth + 2 - 40;
            guestRegFormDataGridView.Anchor = AnchorStyles.None;

        }

        /// <summary>
        /// Row i takes Visible and Enforced from mFieldDataList[i]. The row for field ID 3 is
        /// instead locked read-only with both ticks on, whatever its stored flags are.
        /// </summary>
        private void setGuestFormCheckBocValues(object o, DataGridViewBindingCompleteEventArgs e)
        {
            for (var i = 0; i < mFieldDataList.Count; i++)
            {
                if (mFieldDataList[i].CheckInFieldID == 3)
                {
                    guestRegFormDataGridView.Rows[i].Cells[0].ReadOnly = true;
                    guestRegFormDataGridView.Rows[i].Cells[0].Value = true;
                    guestRegFormDataGridView.Rows[i].Cells[1].ReadOnly = true;
                    guestRegFormDataGridView.Rows[i].Cells[1].Value = true;
                }
                else
                {

                    if (mFieldDataList[i].Visible == false)
                    {
                        guestRegFormDataGridView.Rows[i].Cells[0].Value = false;
                    }
                    else
                    {
                        guestRegFormDataGridView.Rows[i].Cells[0].Value = true;
                    }

                    if (mFieldDataList[i].Enforced == false)
                    {
                        guestRegFormDataGridView.Rows[i].Cells[1].Value = false;
                    }
                    else
                    {
                        guestRegFormDataGridView.Rows[i].Cells[1].Value = true;
                    }
                }
            }
        }


        // End 'Guest Registraion form' sub-routines

        #endregion


        #region OKCancel  Methods

        private void OK_Clicked()
        {
            // Copied by hand because the checkbox has no binding.
            mActiveVenue.IgnoreDatesOnCheckInAppSearch = checkBoxIgnoreDates.Checked;

            // Passed by ref, so the call can replace the mActiveVenue reference.
            SdlDB.DBServer.SaveVenueInfo(ref mActiveVenue);

            // SdlCache.ResetVenue is called only after both saves have run.
            saveGuestResgistrationFormDetais();
            SdlCache.ResetVenue();

            Close();
        }
        private void Cancel_Clicked()
        {
            Close();
        }

        /// <summary>
        /// Column 0 goes to Visible and column 1 goes to Enforced; column 2 matches no case.
        /// Convert.ToBoolean turns a null cell into false.
        /// </summary>
        private void saveGuestResgistrationFormDetais()
        {
            SdlVenueInfo.CheckInAppFieldsData fieldData;

            for (var i = 0; i < guestRegFormDataGridView.Rows.Count; i++)
            {

                // Relies on the grid having no more rows than the list and on both keeping the
                // same order.
                fieldData = mFieldDataList[i];

                for (var j = 0; j < guestRegFormDataGridView.Columns.Count; j++)
                {
                    switch (j)
                    {
                        case 0:
                            fieldData.Visible = Convert.ToBoolean(guestRegFormDataGridView.Rows[i].Cells[j].Value);
                            break;

                        case 1:
                            fieldData.Enforced = Convert.ToBoolean(guestRegFormDataGridView.Rows[i].Cells[j].Value);
                            break;
                    }
                    // Writing the element back keeps the change even if CheckInAppFieldsData is a
                    // struct, because fieldData would then be a copy.
                    mFieldDataList[i] = fieldData;
                }
            }

            SdlDB.DBServer.SaveCheckInAppFieldsData(mFieldDataList);
        }


        #endregion

        #region Form/Checkbox/Datagridview Events

        /// <summary>
        /// With EditOnEnter, this event fires before the click commits, so Cells[0].Value still
        /// holds the old tick. An old value of true means Display is being cleared, so Enforce is
        /// cleared with it. Rows are matched by the label text "Last Name", not by field ID.
        /// </summary>
        private void guestRegFormDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex > -1)
            {
                if (guestRegFormDataGridView.Rows[e.RowIndex].Cells[2].Value.ToString() == "Last Name")
                {
                    return;
                }
                
                if (Convert.ToBoolean(guestRegFormDataGridView.Rows[e.RowIndex].Cells[0].Value) == true)
                {
                    guestRegFormDataGridView.Rows[e.RowIndex].Cells[1].Value = false;
                }
            }
            else if (e.ColumnIndex == 1 && e.RowIndex > -1)
            {
                if (guestRegFormDataGridView.Rows[e.RowIndex].Cells[2].Value.ToString() == "Last Name")
                {
                    return;
                }

                // Enforce cannot stay ticked without Display; RefreshEdit redraws the open editor
                // so the click is undone on screen.
                if (Convert.ToBoolean(guestRegFormDataGridView.Rows[e.RowIndex].Cells[0].Value) == false)
                {
                    guestRegFormDataGridView.Rows[e.RowIndex].Cells[1].Value = false;
                    guestRegFormDataGridView.RefreshEdit();
                }
            }
        }
        /// <summary>
        /// A double click on any cell clears Enforce for that row, except on the header row.
        /// </summary>
        private void guestRegFormDataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // The field 3 row is skipped here. Un-tick All also keeps that row ticked.
            if (e.RowIndex < 0 || mFieldDataList[e.RowIndex].CheckInFieldID == 3)
            {
                return;
            }

            guestRegFormDataGridView.Rows[e.RowIndex].Cells[1].Value = false;
            guestRegFormDataGridView.RefreshEdit();
        }

        /// <summary>
        /// Every row is ticked, including the locked field 3 row, which stays ticked anyway.
        /// RefreshEdit pushes the new value into any cell that is being edited.
        /// </summary>
        private void tickAllGuestRegistrationFormButton_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < guestRegFormDataGridView.RowCount; i++)
            {
                guestRegFormDataGridView.Rows[i].Cells[0].Value = true;
                guestRegFormDataGridView.Rows[i].Cells[1].Value = true;
            }

            guestRegFormDataGridView.RefreshEdit();
        }
        private void unTickAllGuestRegistrationFormButton_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < guestRegFormDataGridView.RowCount; i++)
            {
                guestRegFormDataGridView.Rows[i].Cells[0].Value = false;
                guestRegFormDataGridView.Rows[i].Cells[1].Value = false;
            }

            // After clearing everything, the field 3 row is ticked again in both columns, so that
            // field keeps Display and Enforce on.
            for (var i = 0; i < guestRegFormDataGridView.RowCount && i < mFieldDataList.Count; i++)
            {
                if (mFieldDataList[i].CheckInFieldID == 3)
                {
                    guestRegFormDataGridView.Rows[i].Cells[0].Value = true;
                    guestRegFormDataGridView.Rows[i].Cells[1].Value = true;
                }
            }

            // Without this, a cell open in edit mode would keep showing its old tick.
            guestRegFormDataGridView.RefreshEdit();
        }

        #endregion


    }
}
