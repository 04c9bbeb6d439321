using System;
using System.Data;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;

namespace ShSkins
{
    /// <summary>
    /// A reservation (pFormName names the window that opened it) with its transactions; Conference
    /// hands it to the main window's conference screen; Card Payment takes the reservation's balance
    /// by card on the active venue's payment page.
    /// </summary>
    public partial class SuhReserSkin1 : ReservationEditForm
    {
        public delegate void openConf(int pReservationID);
        public static event openConf openConfFunc;

        private readonly int mReservationID;

        public SuhReserSkin1(int pReservationID, string pFormName)
            : base("Reservation {0}" + (string.IsNullOrEmpty(pFormName) ? "" : " - " + pFormName))
        {
            mReservationID = pReservationID;
            InitializeComponent();
        }

        protected override SdhReservation LoadReservation()
        {
            return SdlDB.DBServer.LoadReservation1(mReservationID);
        }

        protected override bool IsBookable(SdhProduct pProduct)
        {
            return SdlCache.IsAccommodation(pProduct.ProductID);
        }

        /// <summary>The uncancelled transactions of the reservation.</summary>
        protected override DataTable GetRecords()
        {
            DataTable lTable = new DataTable();
            lTable.Columns.Add("TransactionID", typeof(int));
            lTable.Columns.Add("DateEffective", typeof(DateTime));
            lTable.Columns.Add("Product");
            lTable.Columns.Add("Comments");
            lTable.Columns.Add("Amount", typeof(decimal));
            foreach (SdhTransaction lTran in SdlDB.DBServer.GetReservationGroupTransactions(Reservation.ReservationID, false) ?? new System.Collections.Generic.List<SdhTransaction>())
                lTable.Rows.Add(lTran.TransactionID, lTran.DateEffective, SdlCache.GetProductDescription(lTran.ProductID), lTran.Comments, lTran.Amount);
            return lTable;
        }

        private void ConferenceButton_Click(object sender, EventArgs e)
        {
            if (openConfFunc != null)
                openConfFunc(mReservationID);
        }

        /// <summary>Pays the reservation's balance (company and guest share) by card; an accepted payment reloads it and its transactions.</summary>
        private void CardPaymentButton_Click(object sender, EventArgs e)
        {
            if (Reservation == null)
                return;
            try
            {
                using (WelroVex.SuhVCSPayment lPayment = new WelroVex.SuhVCSPayment(Reservation.ReservationID, Reservation.OtherAccID, Reservation.ContactID,
                    Reservation.GroupName, Reservation.BalanceCompany + Reservation.BalanceGuest, SdlCache.ActiveVenueCRSAddress))
                {
                    lPayment.ShowDialog(this);
                    if (!lPayment.PaymentAccepted)
                        return;
                }
                Reservation = LoadReservation();
                RecordsGrid.DataSource = GetRecords();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
