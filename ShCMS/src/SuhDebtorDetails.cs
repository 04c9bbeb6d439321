/*
 * Edits one debtor account over a grid of its balances, which comes from
 * SuhDebtorsLite.DebtorBalances. LoadRecords refreshes the grid, then loads the account and fills
 * the text boxes. Save copies the boxes back into the held account and saves it. A double-click
 * raises openConfFunc with the row's ID.
 */
using System;
using System.Data;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;

namespace SuAccounting
{
    /// <summary>
    /// One debtor account: its name and contact numbers, saved through SaveAccount, over the
    /// balances its reservations owe.
    /// </summary>
    public partial class SuhDebtorDetails : RecordsForm
    {
        public delegate void openConf(int pReservationID);
        public static event openConf openConfFunc;

        private readonly int mAccountID;
        /// <summary>
        /// Set only by LoadRecords, so SaveButton_Click needs a load to have run first, or the
        /// first assignment in it throws.
        /// </summary>
        private SdlAccount mAccount;

        public SuhDebtorDetails(int pAccountID) : base("Debtor " + pAccountID, "Folio", false)
        {
            mAccountID = pAccountID;
            InitializeComponent();
        }

        protected override DataTable GetRecords()
        {
            return SuhDebtorsLite.DebtorBalances(mAccountID);
        }

        protected override void LoadRecords()
        {
            base.LoadRecords();
            // The account is loaded after the grid, so each call replaces any unsaved text in the
            // boxes with the stored values.
            mAccount = SdlDB.DBServer.LoadAccount(mAccountID);
            NameTextBox.Text = mAccount.name;
            TelTextBox.Text = mAccount.telNo;
            CellTextBox.Text = mAccount.cellNo;
            EmailTextBox.Text = mAccount.emailAddress;
        }

        protected override void OpenRecord(int pID)
        {
            if (openConfFunc != null)
                openConfFunc(pID);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            mAccount.name = NameTextBox.Text;
            mAccount.telNo = TelTextBox.Text;
            mAccount.cellNo = CellTextBox.Text;
            mAccount.emailAddress = EmailTextBox.Text;
            RunAndReload(delegate
            {
                // The account is passed by ref, so the saved object replaces mAccount. A false
                // result becomes an exception inside the RunAndReload delegate.
                if (!SdlDB.DBServer.SaveAccount(ref mAccount, SdlCache.ActiveUserID))
                    throw new Exception("Could not save the debtor !");
            });
        }
    }
}
