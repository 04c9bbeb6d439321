using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// The setup (lookup) tables: rows are added and changed in the grid and saved through each
    /// table's Save operation; Reload has the main window read them into its cache again. Titles
    /// have no Save operation and are only listed.
    /// </summary>
    public partial class FennolioTablesSetup : RecordsForm
    {
        /// <summary>
        /// Static, so every open window of this kind raises the same event and one subscriber hears
        /// all of them.
        /// </summary>
        public delegate void refreshCacheFunc();
        public static event refreshCacheFunc refreshCache;

        private IList mRows;
        private readonly List<object> mChanged = new List<object>();

        public FennolioTablesSetup() : base("Tables Setup", "", false)
        {
            InitializeComponent();
        }

        protected override void LoadRecords()
        {
            // Pending rows are dropped on every load, including a table switch. After a failed
            // save RunAndReload skips LoadRecords, so the rows not yet saved stay pending.
            mChanged.Clear();
            switch (TableComboBox.SelectedIndex)
            {
                // Index 3 has no case. It falls to default with any other index: the grid turns
                // read-only, Add and Save are disabled, and base.LoadRecords lists GetRecords'
                // titles.
                case 0: mRows = SdlDB.DBServer.LoadAllResTypes(); break;
                case 1: mRows = SdlDB.DBServer.LoadAllReservationStatuses(); break;
                case 2: mRows = SdlDB.DBServer.LoadAllReferals1(); break;
                case 4: mRows = SdlDB.DBServer.LoadAllMarketCategories(); break;
                case 5: mRows = SdlDB.DBServer.LoadAllPaymentTypes(); break;
                case 6: mRows = SdlDB.DBServer.LoadAllExpenseTypes(); break;
                default: mRows = null; break;
            }
            RecordsGrid.ReadOnly = mRows == null;
            AddButton.Enabled = SaveButton.Enabled = mRows != null;
            if (mRows == null)
            {
                base.LoadRecords();
                return;
            }
            // Clearing the source first makes the grid build its columns again for the new row
            // type. Reassigning the same binding source alone would keep the old columns.
            RecordsGrid.DataSource = null;
            RecordsBinding.DataSource = mRows;
            RecordsGrid.DataSource = RecordsBinding;
            // The number column of each table is its row type's name less "Sdl", with "ID".
            string lIDColumn = mRows.GetType().GetGenericArguments()[0].Name.Substring(3) + "ID";
            foreach (DataGridViewColumn lColumn in RecordsGrid.Columns)
            {
                lColumn.Visible = lColumn.Name != "ExtensionData";
                // For example, rows of SdlPaymentType give PaymentTypeID. That column stays
                // read-only because -1 in it marks a row as new.
                lColumn.ReadOnly = lColumn.Name == lIDColumn;
            }
        }

        protected override System.Data.DataTable GetRecords()
        {
            return Query("SELECT * FROM SdlTitles");
        }

        /// <summary>A new row of the table shown; -1 marks it new to its Save.</summary>
        private object newRow()
        {
            switch (TableComboBox.SelectedIndex)
            {
                case 0: return new SdlReservationType { ReservationTypeID = -1, IsActive = true };
                case 1: return new SdlReservationStatus { ReservationStatusID = -1, IsActive = true };
                case 2: return new SdlReferal { ReferalID = -1, IsActive = true };
                case 4: return new SdlMarketCategory { MarketCategoryID = -1, IsActive = true };
                case 5: return new SdlPaymentType { PaymentTypeID = -1, IsActive = true };
                // Index 6 lands here. Index 3 never does, because AddButton is disabled while
                // mRows is null.
                default: return new SdlExpenseType { ExpenseTypeID = -1, IsActive = true };
            }
        }

        private static bool saveRow(object pRow)
        {
            SdlReservationType lResType = pRow as SdlReservationType;
            if (lResType != null)
                return SdlDB.DBServer.SaveReservationType(ref lResType);
            SdlReservationStatus lResStatus = pRow as SdlReservationStatus;
            if (lResStatus != null)
                return SdlDB.DBServer.SaveReservationStatus(ref lResStatus);
            SdlReferal lReferal = pRow as SdlReferal;
            if (lReferal != null)
                return SdlDB.DBServer.SaveReferal(ref lReferal);
            SdlMarketCategory lMarketCategory = pRow as SdlMarketCategory;
            if (lMarketCategory != null)
                return SdlDB.DBServer.SaveMarketCategory(ref lMarketCategory);
            SdlPaymentType lPaymentType = pRow as SdlPaymentType;
            if (lPaymentType != null)
                return SdlDB.DBServer.SavePaymentType(ref lPaymentType);
            // Any row type not tested above fails this cast, and RunAndReload shows the error.
            SdlExpenseType lExpenseType = (SdlExpenseType)pRow;
            return SdlDB.DBServer.SaveExpenseType(ref lExpenseType);
        }

        private void TableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            RunAndReload(delegate { });
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            object lRow = newRow();
            mRows.Add(lRow);
            // A new row is pending even if no cell of it is edited, so Save always sends it.
            mChanged.Add(lRow);
            RecordsBinding.ResetBindings(false);
        }

        private void RecordsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells have a negative index and are skipped. Each row is listed at most once,
            // so Save sends it once.
            if (mRows == null || e.RowIndex < 0 || e.RowIndex >= mRows.Count)
                return;
            object lRow = mRows[e.RowIndex];
            if (!mChanged.Contains(lRow))
                mChanged.Add(lRow);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            RunAndReload(delegate
            {
                // This commits the cell still being edited, so its change reaches mChanged before
                // the loop reads it.
                RecordsGrid.EndEdit();
                // A row saved leaves the changed list, so a retry after a failure does not add it again.
                while (mChanged.Count > 0)
                {
                    if (!saveRow(mChanged[0]))
                        throw new Exception("Could not save the row !");
                    mChanged.RemoveAt(0);
                }
            });
        }

        private void ReloadButton_Click(object sender, EventArgs e)
        {
            if (refreshCache != null)
                refreshCache();
        }
    }
}
