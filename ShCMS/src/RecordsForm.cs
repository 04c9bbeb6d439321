using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// The plain window the client's lists share: a row of buttons (and, where a list covers a
    /// period, a date range with a Show button) over a grid holding the records read through
    /// SdlDB.DBServer. Double-clicking a record hands the number in its ID column to OpenRecord.
    /// </summary>
    public class RecordsForm : FormTemplate
    {
        protected readonly DataGridView RecordsGrid = new DataGridView();
        protected readonly FlowLayoutPanel ButtonPanel = new FlowLayoutPanel();
        protected readonly DateTimePicker StartDateTimePicker = new DateTimePicker();
        protected readonly DateTimePicker EndDateTimePicker = new DateTimePicker();
        private readonly string mIDColumn;

        public RecordsForm(string pTitle, string pIDColumn, bool pUseDates)
        {
            Text = pTitle;
            mIDColumn = pIDColumn;
            SuspendLayout();
            RecordsGrid.Name = "RecordsGrid";
            RecordsGrid.Dock = DockStyle.Fill;
            RecordsGrid.ReadOnly = true;
            RecordsGrid.AllowUserToAddRows = false;
            RecordsGrid.AllowUserToDeleteRows = false;
            RecordsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RecordsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            RecordsGrid.CellDoubleClick += new DataGridViewCellEventHandler(RecordsGrid_CellDoubleClick);
            ButtonPanel.Dock = DockStyle.Top;
            ButtonPanel.AutoSize = true;
            ButtonPanel.Padding = new Padding(6);
            if (pUseDates)
            {
                StartDateTimePicker.Format = DateTimePickerFormat.Short;
                StartDateTimePicker.Width = 110;
                EndDateTimePicker.Format = DateTimePickerFormat.Short;
                EndDateTimePicker.Width = 110;
                ButtonPanel.Controls.Add(StartDateTimePicker);
                ButtonPanel.Controls.Add(EndDateTimePicker);
                AddButton("Show", delegate { ShowRecords(); });
            }
            Controls.Add(RecordsGrid);
            Controls.Add(ButtonPanel);
            ClientSize = new Size(800, 450);
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }

        /// <summary>The records the window lists.</summary>
        protected virtual DataTable GetRecords()
        {
            return null;
        }

        /// <summary>What a double-click on the record with this ID does.</summary>
        protected virtual void OpenRecord(int pID)
        {
        }

        /// <summary>First day of the chosen range.</summary>
        protected DateTime StartDate
        {
            get { return StartDateTimePicker.Value.Date; }
        }

        /// <summary>The day after the last day of the chosen range.</summary>
        protected DateTime EndDate
        {
            get { return EndDateTimePicker.Value.Date.AddDays(1); }
        }

        /// <summary>The number in the ID column of the chosen record, or -1.</summary>
        protected int SelectedID
        {
            get { return RecordsGrid.CurrentRow == null ? -1 : SdlDB.SQLGetId(RecordsGrid.CurrentRow.Cells[mIDColumn].Value); }
        }

        protected virtual void LoadRecords()
        {
            RecordsGrid.DataSource = GetRecords();
        }

        protected Button AddButton(string pText, EventHandler pClick)
        {
            Button lButton = new Button();
            lButton.Text = pText;
            lButton.AutoSize = true;
            lButton.Click += pClick;
            ButtonPanel.Controls.Add(lButton);
            return lButton;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowRecords();
        }

        private void ShowRecords()
        {
            Cursor.Current = Cursors.WaitCursor;
            RunAndReload(delegate { });
            Cursor.Current = Cursors.Default;
        }

        /// <summary>Runs pAction on the server and lists the records again; an error is shown.</summary>
        protected void RunAndReload(Action pAction)
        {
            try
            {
                pAction();
                LoadRecords();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RecordsGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || string.IsNullOrEmpty(mIDColumn))
                return;
            int lID = SdlDB.SQLGetId(RecordsGrid.Rows[e.RowIndex].Cells[mIDColumn].Value);
            if (lID > 0)
                OpenRecord(lID);
        }

        /// <summary>
        /// Runs a query on the server; pNamesAndValues pairs each @name with its value. @VenueID
        /// holds the active venue (SdlCache.ActiveVenueID), which the lists filter on.
        /// </summary>
        public static DataTable Query(string pSql, params object[] pNamesAndValues)
        {
            List<Structs.DBParam> lParams = new List<Structs.DBParam>();
            lParams.Add(new Structs.DBParam { Name = "@VenueID", DBType = SqlDbType.Int, Value = SdlCache.ActiveVenueID });
            for (int i = 0; i + 1 < pNamesAndValues.Length; i += 2)
            {
                Structs.DBParam lParam = new Structs.DBParam();
                lParam.Name = (string)pNamesAndValues[i];
                lParam.Value = pNamesAndValues[i + 1];
                lParam.DBType = lParam.Value is int ? SqlDbType.Int : lParam.Value is DateTime ? SqlDbType.DateTime : lParam.Value is bool ? SqlDbType.Bit : SqlDbType.NVarChar;
                lParams.Add(lParam);
            }
            return SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(pSql, lParams));
        }

        /// <summary>Name of the guest in column pContactID.</summary>
        protected static string GuestName(string pContactID)
        {
            return "(SELECT ISNULL(C.FirstName,'') + ' ' + ISNULL(C.Lastname,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C (NOLOCK) WHERE C.ContactID=" + pContactID + ")";
        }

        /// <summary>Name of the account in column pAccountID.</summary>
        protected static string AccountName(string pAccountID)
        {
            return "(SELECT A.Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A (NOLOCK) WHERE A.AccountID=" + pAccountID + ")";
        }

        /// <summary>Description of the product in column pProductID.</summary>
        protected static string ProductName(string pProductID)
        {
            return "(SELECT P.Description FROM SdlProducts P (NOLOCK) WHERE P.ProductID=" + pProductID + ")";
        }

        /// <summary>Folio, room, group, dates, guest and account of the reservation alias R.</summary>
        protected internal static string ReservationColumns
        {
            get
            {
                return "R.ReservationID AS Folio," + ProductName("R.ProductID") + " AS Room,R.GroupName AS [Group],R.DateArrival AS Arrival,R.DateDepart AS Departure," +
                    GuestName("R.ContactID") + " AS Guest," + AccountName("R.Other_AccountID") + " AS Account";
            }
        }

        /// <summary>The uncancelled transactions of the reservation alias R, summed.</summary>
        protected static string ReservationTotal
        {
            get { return "(SELECT SUM(T.Amount) FROM SdTransactions T (NOLOCK) WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL)"; }
        }
    }
}
