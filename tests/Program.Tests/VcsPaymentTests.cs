/*
 * Adds the bank payment operation to the reservation test service and checks that the reservation
 * window's card payment button opens the payment window for that reservation. The constructor sets
 * stored company and guest balances and writes a CRS address into the static cache. A timer
 * started before the click finds the payment window once it is open, copies its reference, amount
 * and CRS address from private fields, and closes it so the click can return and the assertions
 * can run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShSkins;
using WelroVex;
using Xunit;

namespace Program.Tests
{
    /// <summary>The reservation window's operations and the one the card payment window starts with.</summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IVcsPaymentServer : IReservationServer
    {
        [OperationContract]
        SdhBankPayments LoadBankPayments();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class VcsPaymentServer : ReservationServer, IVcsPaymentServer
    {
        public SdhBankPayments LoadBankPayments()
        {
            // The payment window starts from this record; its amount is then filled in from the
            // reservation's balance.
            return new SdhBankPayments { BankPaymentID = -1 };
        }
    }

    public class VcsPaymentTests : IClassFixture<SelreDorServiceFixture<IVcsPaymentServer, VcsPaymentServer>>
    {
        public VcsPaymentTests(SelreDorServiceFixture<IVcsPaymentServer, VcsPaymentServer> pFixture)
        {
            SdlDB.DBServer = pFixture.Client;
            pFixture.Server.Stored.BalanceCompany = 300m;
            pFixture.Server.Stored.BalanceGuest = 150m;
            SdlCache.Products = new List<SdhProduct>();
            // The CRS address is held in a private static field, so reflection sets it for the
            // payment window to pick up.
            typeof(SdlCache).GetField("mActiveVenueCRSAddress", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "https://crs.example/pms2web.asmx");
        }

        /// <summary>Card Payment opens the payment window for the reservation, its account and its whole balance.</summary>
        [Fact]
        public void CardPayment_OpensThePaymentForTheReservationsBalance()
        {
            SuhVCSPayment opened = null;
            string reference = null, crsAddress = null;
            decimal amount = 0;
            // Ticks every 50 ms on this thread while a nested message loop pumps, such as the one
            // a dialog opened inside the click runs.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                opened = Application.OpenForms.OfType<SuhVCSPayment>().FirstOrDefault();
                if (opened == null)
                    return;
                timer.Stop();
                reference = opened.Reference;
                // mBankPayments and mCRSAddress are private, so reflection reads them before the
                // window is closed.
                amount = ((SdhBankPayments)typeof(SuhVCSPayment).GetField("mBankPayments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(opened)).Amount;
                crsAddress = (string)typeof(SuhVCSPayment).GetField("mCRSAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(opened);
                opened.Close();
            };
            using (SuhReserSkin1 form = new SuhReserSkin1(55, "Search"))
            {
                form.Show();
                Application.DoEvents();
                timer.Start();
                ((Button)form.Controls.Find("CardPaymentButton", true).Single()).PerformClick();
                timer.Dispose();
            }
            Assert.NotNull(opened);
            // Checks the fixed prefix built from the venue ID, reservation 55 and the A9 segment;
            // nothing after the last dash is checked.
            Assert.StartsWith("V" + SdlCache.ActiveVenueID + "-R55-A9-", reference);
            // 300 company balance plus 150 guest balance gives the 450 the payment is expected to
            // cover.
            Assert.Equal(450m, amount);
            Assert.Equal("https://crs.example/pms2web.asmx", crsAddress);
        }
    }
}
