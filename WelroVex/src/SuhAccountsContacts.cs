/*
 * Fills a list from all accounts loaded from the server, keeping active ones that are either of
 * the supplier type or the active venue's own account, and shows each by mName. Both OK and a
 * double-click on the list store the selected account's ID and close the dialog with OK.
 */
using System;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace WelroVex
{
    /// <summary>
    /// Picks an account from the active accounts of the kind asked for; AccountID holds the chosen
    /// account after the dialog closes, or -1 when none was chosen.
    /// </summary>
    public class SuhAccountsContacts : FormTemplate
    {
        public enum AccountTypes
        {
            /// <summary>Supplier accounts and the venue's own account.</summary>
            SupplierAndVenue
        }

        /// <summary>BelraBex Enums.AccountTypeConsts.Supplier.</summary>
        private const int SupplierAccountTypeID = 11;

        private ListBox AccountsListBox;
        private Button OKButton;
        private Button CancelButton;

        public int AccountID { get; private set; }

        public SuhAccountsContacts(AccountTypes pAccountTypes)
        {
            // AccountID is set before anything else, so a cancelled or closed dialog leaves -1.
            AccountID = -1;
            Text = "Select Account";
            ClientSize = new System.Drawing.Size(340, 400);
            AccountsListBox = new ListBox { Name = "AccountsListBox", DisplayMember = "mName" };
            AccountsListBox.SetBounds(8, 8, 324, 350);
            OKButton = new Button { Name = "OKButton", Text = "OK" };
            OKButton.SetBounds(176, 368, 75, 25);
            CancelButton = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel };
            CancelButton.SetBounds(257, 368, 75, 25);
            OKButton.Click += OKButton_Click;
            AccountsListBox.DoubleClick += OKButton_Click;
            Controls.AddRange(new Control[] { AccountsListBox, OKButton, CancelButton });
            AcceptButton = OKButton;
            this.CancelButton = CancelButton;

            foreach (Structs.AccountsStruct a in SdlDB.DBServer.LoadAllAccounts())
            {
                // The venue's own account appears even when it is not a supplier, but never when
                // it is inactive.
                if (a.mIsActive && (a.mAccountTypeID == SupplierAccountTypeID || a.mAccountID == SdlCache.ActiveVenueAccountID))
                    AccountsListBox.Items.Add(a);
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // With no selection, OK or a double-click on empty space does nothing and the dialog
            // stays open.
            if (AccountsListBox.SelectedItem == null)
                return;
            AccountID = ((Structs.AccountsStruct)AccountsListBox.SelectedItem).mAccountID;
            DialogResult = DialogResult.OK;
        }
    }
}
