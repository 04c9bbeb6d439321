/*
 * Shows one reservation for editing in a base window whose subclasses supply it, filter its
 * products and fill its grid through three virtual hooks. Load reads the reservation, fills the
 * account and product lists, and then showReservation copies the reservation into the controls.
 * Save copies the controls back into the same object and makes a guest contact when needed. It
 * then saves through DBServer and, on success, redraws and raises the static Saved event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;

namespace ShCMS
{
    /// <summary>
    /// A reservation read through SdlDB.DBServer, its group name, account, guest, venue or room,
    /// arrival, departure and pax over a grid of the records that belong to it; Save hands the
    /// changes to SaveReservation. A reservation without a guest gets the one named, saved as a new
    /// contact. pTitle holds {0} where the folio number goes.
    /// </summary>
    public partial class ReservationEditForm : FormTemplate
    {
        /// <summary>
        /// Format string for the window title; showReservation puts the folio number, or nothing,
        /// in place of {0}.
        /// </summary>
        private readonly string mTitle;
        protected SdhReservation Reservation;

        public ReservationEditForm(string pTitle)
        {
            mTitle = pTitle;
            InitializeComponent();
        }

        /// <summary>The reservation the window edits.</summary>
        protected virtual SdhReservation LoadReservation()
        {
            return null;
        }

        /// <summary>Whether the product may be chosen for the reservation.</summary>
        protected virtual bool IsBookable(SdhProduct pProduct)
        {
            // Any product passes by default and a subclass can narrow the list, but the
            // reservation's own product is offered whatever this returns.
            return true;
        }

        /// <summary>The records the grid shows under the reservation.</summary>
        protected virtual DataTable GetRecords()
        {
            return null;
        }

        /// <summary>Folio, room, group, dates, pax and status of each reservation.</summary>
        protected static DataTable ReservationTable(List<SdhReservation> pReservations)
        {
            DataTable lTable = new DataTable();
            lTable.Columns.Add("Folio", typeof(int));
            lTable.Columns.Add("Room");
            lTable.Columns.Add("Group");
            lTable.Columns.Add("Arrival", typeof(DateTime));
            lTable.Columns.Add("Departure", typeof(DateTime));
            lTable.Columns.Add("Pax", typeof(int));
            lTable.Columns.Add("Status");
            if (pReservations != null)
                foreach (SdhReservation lRes in pReservations)
                {
                    SdlReservationStatus lStatus = SdlCache.GetReservationStatus(lRes.ReservationStatusID);
                    // Room shows the product's description and Pax shows only the adults; the
                    // values follow the column order above.
                    lTable.Rows.Add(lRes.ReservationID, SdlCache.GetProductDescription(lRes.ProductID), lRes.GroupName, lRes.DateArrival, lRes.DateDeparture,
                        lRes.Adults, lStatus == null ? "" : lStatus.Description);
                }
            return lTable;
        }

        private void ReservationEditForm_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The reservation is read before the lists are filled, because each list keeps an
                // inactive entry only when it is the reservation's own.
                Reservation = LoadReservation();
                // The blank first item stands for no account; Save turns it into OtherAccID -1.
                AccountComboBox.Items.Add("");
                foreach (Structs.AccountsStruct lAccount in SdlDB.DBServer.LoadAllAccounts())
                    if (lAccount.mIsActive || lAccount.mAccountID == Reservation.OtherAccID)
                        AccountComboBox.Items.Add(lAccount);
                // A product appears if it is active and the subclass accepts it, or if the
                // reservation already uses it, so an existing booking still shows its venue or
                // room.
                foreach (SdhProduct lProduct in SdlCache.Products)
                    if ((lProduct.IsActive && IsBookable(lProduct)) || lProduct.ProductID == Reservation.ProductID)
                        ProductComboBox.Items.Add(lProduct);
                showReservation();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }

        private void showReservation()
        {
            // For example, "Conference {0}" becomes "Conference 1520" for folio 1520, and
            // "Conference " for an unsaved one with an ID of 0 or less.
            Text = string.Format(mTitle, Reservation.ReservationID > 0 ? Reservation.ReservationID.ToString() : "");
            GroupNameTextBox.Text = Reservation.GroupName;
            // The guest is the entry of Contacts whose ID equals ContactID; when there is no list
            // or no match, both name boxes are blank.
            SdlContact lGuest = Reservation.Contacts == null ? null : Reservation.Contacts.Find(C => C.ContactID == Reservation.ContactID);
            GuestFirstNameTextBox.Text = lGuest == null ? "" : lGuest.Firstname;
            GuestLastNameTextBox.Text = lGuest == null ? "" : lGuest.Lastname;
            // Names can only be typed while the reservation has no guest; Save uses them to create
            // one.
            GuestFirstNameTextBox.ReadOnly = GuestLastNameTextBox.ReadOnly = Reservation.ContactID > 0;
            // Blank is chosen first and is replaced only if an account in the list has the
            // reservation's OtherAccID, so an account missing from the list shows as none.
            AccountComboBox.SelectedIndex = 0;
            foreach (object lItem in AccountComboBox.Items)
                if (lItem is Structs.AccountsStruct && ((Structs.AccountsStruct)lItem).mAccountID == Reservation.OtherAccID)
                    AccountComboBox.SelectedItem = lItem;
            foreach (SdhProduct lProduct in ProductComboBox.Items)
                if (lProduct.ProductID == Reservation.ProductID)
                    ProductComboBox.SelectedItem = lProduct;
            ArrivalDateTimePicker.Value = Reservation.DateArrival;
            DepartureDateTimePicker.Value = Reservation.DateDeparture;
            AdultsNumericUpDown.Value = Reservation.Adults;
            RecordsGrid.DataSource = GetRecords();
        }

        /// <summary>Raised when any booking window has saved its reservation.</summary>
        public static event EventHandler Saved;

        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (Reservation == null)
                return;
            Reservation.GroupName = GroupNameTextBox.Text.Trim();
            Reservation.OtherAccID = AccountComboBox.SelectedItem is Structs.AccountsStruct ? ((Structs.AccountsStruct)AccountComboBox.SelectedItem).mAccountID : -1;
            if (ProductComboBox.SelectedItem != null)
                Reservation.ProductID = ((SdhProduct)ProductComboBox.SelectedItem).ProductID;
            Reservation.DateArrival = ArrivalDateTimePicker.Value;
            Reservation.DateDeparture = DepartureDateTimePicker.Value;
            Reservation.Adults = (short)AdultsNumericUpDown.Value;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // A guest is made only when the reservation has none and a last name is typed; a
                // first name alone is ignored.
                if (Reservation.ContactID <= 0 && GuestLastNameTextBox.Text.Trim().Length > 0)
                {
                    SdlContact lGuest = SdlDB.DBServer.LoadContact(-1);
                    lGuest.Firstname = GuestFirstNameTextBox.Text.Trim();
                    lGuest.Lastname = GuestLastNameTextBox.Text.Trim();
                    // The guest is linked only when SaveContact reports success, which gives
                    // lGuest its ContactID; the reservation is saved either way.
                    if (SdlDB.DBServer.SaveContact(ref lGuest, SdlCache.ActiveUserID))
                        SdlDB.DBServer.AddContact(ref Reservation, lGuest.ContactID);
                }
                if (SdlDB.DBServer.SaveReservation(ref Reservation, SdlCache.ActiveUserID))
                {
                    showReservation();
                    // Saved is static, so a listener hears the saves of every edit window, with
                    // that window as sender.
                    if (Saved != null)
                        Saved(this, EventArgs.Empty);
                }
                else
                    MessageBox.Show(this, "Reservation could not be saved !", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
