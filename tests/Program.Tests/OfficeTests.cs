/*
 * Opens the office, rates and cash-up dialogs and the document writers against a local WCF service
 * that answers under the client contract's name, then checks what they show, return and log.
 * OfficeServerFixture hosts one OfficeServer on a free loopback port for the whole test class.
 * Every test's constructor clears the logged activities and points SdlDB.DBServer at the fixture's
 * client. Tests set the server's public fields before opening a form, since the one instance and
 * its values carry over between tests. Message boxes raised during a click are answered by a
 * timer, and protected grid behaviour is reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using SharedUtils;
using ShMSOffice;
using ShRates;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The few SelreDor operations the office, rates and cash-up dialogs call, answered on this
    /// machine under the client contract's name, so SdlDB.DBServer reaches them as it reaches the
    /// server.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IOfficeServer
    {
        /// <summary>
        /// The SOAP action of each operation is built from the contract name, namespace and method
        /// name, so these names, spellings included, must match the client's for a call to reach
        /// this class.
        /// </summary>
        [OperationContract]
        void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID);

        [OperationContract]
        SdlVenueInfo GetActiveVenue();

        [OperationContract]
        List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive);

        [OperationContract]
        SdhTransactionLayout LoadTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort);

        [OperationContract]
        SdlAccount LoadAccount(int pAccountID);

        [OperationContract]
        string GetContactTitleNameSurname(int pContactID);

        [OperationContract]
        List<SdlVenueInfo> LoadAllVenues();

        [OperationContract]
        bool MayExecuteApp(int pAppEnumID);

        [OperationContract]
        bool ShareContactDataBase();
    }

    /// <summary>
    /// The single instance keeps its fields between calls, so a value one test sets is what later
    /// calls, and later tests, read unless replaced.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class OfficeServer : IOfficeServer
    {
        public readonly List<string> Activities = new List<string>();
        public SdlVenueInfo Venue = new SdlVenueInfo();
        /// <summary>
        /// Returned as is, whatever pIncludeInActive says, so each cash-up test sets the list it
        /// wants.
        /// </summary>
        public List<SdlCashDenominations> Denominations = new List<SdlCashDenominations>();
        public List<SdhTransaction.sTransDispInfo> Lines = new List<SdhTransaction.sTransDispInfo>();

        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID)
        {
            // The category is stored as its number, so a System entry for rate Std reads as that
            // number followed by ": User added new rate - Name: Std".
            Activities.Add((int)pCategory + ": " + pDescription);
        }

        /// <summary>
        /// Enum members the test leaves unset get a value the contract can send.
        /// </summary>
        public SdlVenueInfo GetActiveVenue()
        {
            // Only writable enum properties holding a value that is not a defined member are
            // touched; a member the test set is kept. Enum.GetValues lists members in ascending
            // unsigned order, so element 0 is the lowest member. Venue itself is changed, so the
            // replaced values stay for later calls.
            foreach (System.Reflection.PropertyInfo property in typeof(SdlVenueInfo).GetProperties().Where(p => p.PropertyType.IsEnum && p.CanWrite))
            {
                if (!Enum.IsDefined(property.PropertyType, property.GetValue(Venue)))
                {
                    property.SetValue(Venue, Enum.GetValues(property.PropertyType).GetValue(0));
                }
            }
            return Venue;
        }

        public List<SdlCashDenominations> LoadAllCashDemoninations(bool pIncludeInActive)
        {
            return Denominations;
        }

        public SdhTransactionLayout LoadTransactionLayout(Enums.TransactionViewConsts pView, SdhReservation pRes, List<SdhTransaction> pTrans, Enums.HTMLDocType pHTMLDocType, bool pDoSort)
        {
            // All arguments are ignored; the layout carries whatever Lines writeProForma last set.
            return new SdhTransactionLayout { Transactions = Lines };
        }

        public SdlAccount LoadAccount(int pAccountID)
        {
            return new SdlAccount { accountID = pAccountID };
        }

        public string GetContactTitleNameSurname(int pContactID)
        {
            return "Ms Anna Smith";
        }

        public List<SdlVenueInfo> LoadAllVenues()
        {
            return new List<SdlVenueInfo> { GetActiveVenue() };
        }

        public bool MayExecuteApp(int pAppEnumID)
        {
            return false;
        }

        public bool ShareContactDataBase()
        {
            return false;
        }
    }

    /// <summary>
    /// xUnit builds this once for OfficeTests through IClassFixture and disposes it after the
    /// class's last test, so the host and client are shared by all its tests.
    /// </summary>
    public class OfficeServerFixture : IDisposable
    {
        public readonly OfficeServer Server = new OfficeServer();
        private readonly ServiceHost mHost;

        public OfficeServerFixture()
        {
            // Port 0 asks the OS for a free loopback port; the probe is stopped before the host
            // binds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();

            mHost = new ServiceHost(Server, new Uri(address));
            mHost.AddServiceEndpoint(typeof(IOfficeServer), new BasicHttpBinding(), "");
            mHost.Open();

            // Created after the host opens; every test points SdlDB.DBServer at this same client.
            Client = new SelreDorClient(new BasicHttpBinding(), new EndpointAddress(address));
        }

        public SelreDorClient Client { get; }

        public void Dispose()
        {
            mHost.Close();
        }
    }

    public class OfficeTests : IClassFixture<OfficeServerFixture>
    {
        private readonly OfficeServer mServer;

        /// <summary>
        /// xUnit makes a new OfficeTests for each test, so this runs before every test; clearing
        /// Activities keeps one test's log entries out of another's assertions.
        /// </summary>
        public OfficeTests(OfficeServerFixture pFixture)
        {
            mServer = pFixture.Server;
            mServer.Activities.Clear();
            SdlDB.DBServer = pFixture.Client;
            SdlDB.Active = true;

            // Under Mono a reply can wait for the form thread's synchronization context, which the
            // blocked test thread never runs; so the forms here install none.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>
        /// Searches all nested controls; Single throws when the name is absent or used twice, so a
        /// renamed control fails the test at once.
        /// </summary>
        private static T find<T>(Control pParent, string pName) where T : Control
        {
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        /// <summary>
        /// Runs pAction while any message box it opens is answered with pAnswer; returns how many
        /// were answered.
        /// </summary>
        private static int answerMessageBoxes(Form pOwner, DialogResult pAnswer, Action pAction)
        {
            // The WinForms timer ticks through the message loop a modal box runs, so it fires
            // while pAction is blocked inside the box. Only modal forms of the type named
            // MessageBoxForm, other than pOwner, are answered, and setting DialogResult on a modal
            // form ends its loop. The list is copied before any answer is set. Tests assert the
            // count, for example one box per refused save.
            int count = 0;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != pOwner && f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    count++;
                    box.DialogResult = pAnswer;
                }
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                // Stopped in finally so no tick reaches a later test's windows, even when pAction
                // throws.
                timer.Stop();
                timer.Dispose();
            }
            return count;
        }

        private static SdlCashDenominations denomination(SdlCashDemoninationType pType, decimal pValue)
        {
            return new SdlCashDenominations { CashDenominationType = pType, Value = pValue };
        }

        [Fact]
        public void MonthYear_SelectReturnsTheChosenMonthAndYear()
        {
            using (FennolioMonthYear form = new FennolioMonthYear())
            {
                form.Show();
                // Index 4 is the fifth entry, and the test expects month 5 from it.
                find<ComboBox>(form, "MonthCombo").SelectedIndex = 4;
                find<ComboBox>(form, "YearCombo").Text = "2030";
                find<CheckBox>(form, "LinkDaysCheckBox").Checked = true;

                find<Button>(form, "SelectButton").PerformClick();

                Assert.True(form.SelectedDate.mIsValid);
                Assert.Equal(5, form.SelectedDate.mMonth);
                Assert.Equal(2030, form.SelectedDate.mYear);
                Assert.True(form.SelectedDate.mLinkDays);
            }
        }

        [Fact]
        public void MonthYear_CloseLeavesTodaysMonthNotValid()
        {
            using (FennolioMonthYear form = new FennolioMonthYear())
            {
                form.Show();
                // Closing keeps the current month and year but leaves mIsValid false.
                find<Button>(form, "CloseButton").PerformClick();

                Assert.False(form.SelectedDate.mIsValid);
                Assert.Equal(DateTime.Today.Month, form.SelectedDate.mMonth);
                Assert.Equal(DateTime.Today.Year, form.SelectedDate.mYear);
            }
        }

        [Fact]
        public void SaveAs_AsksForANameThenADescriptionBeforeSaving()
        {
            using (FennolioSaveAs form = new FennolioSaveAs())
            {
                form.Show();
                Button select = find<Button>(form, "SelectButton");

                // A name of spaces only and then a description of spaces only each give one
                // message box; the form stays open, no rate name is kept and nothing is logged.
                find<TextBox>(form, "NametextBox").Text = "   ";
                find<TextBox>(form, "DescTextBox").Text = "Standard";
                Assert.Equal(1, answerMessageBoxes(form, DialogResult.OK, select.PerformClick));

                find<TextBox>(form, "NametextBox").Text = "Std";
                find<TextBox>(form, "DescTextBox").Text = " ";
                Assert.Equal(1, answerMessageBoxes(form, DialogResult.OK, select.PerformClick));

                Assert.True(form.Visible);
                Assert.Equal("", form.RateDetails.mName);
                Assert.Empty(mServer.Activities);
            }
        }

        [Fact]
        public void SaveAs_KeepsTheTrimmedRateDetailsAndLogsTheNewRate()
        {
            using (FennolioSaveAs form = new FennolioSaveAs())
            {
                form.Show();
                // The padding around both texts is expected to be trimmed, and the log gets one
                // System entry naming the new rate.
                find<TextBox>(form, "NametextBox").Text = "  Std ";
                find<TextBox>(form, "DescTextBox").Text = " Standard rate ";
                find<CheckBox>(form, "PackageCheckBox").Checked = true;

                find<Button>(form, "SelectButton").PerformClick();

                Assert.Equal("Std", form.RateDetails.mName);
                Assert.Equal("Standard rate", form.RateDetails.mDesc);
                Assert.True(form.RateDetails.mPackage);
                Assert.Equal(new[] { (int)Enums.ActivityCategory.System + ": User added new rate - Name: Std" }, mServer.Activities);
            }
        }

        [Fact]
        public void CashOnHand_TotalsNotesAndCoinsAndKeepsTheConfirmedTotal()
        {
            // The list is out of order; the grid is expected to sort notes 10, 20, 50 and coins 1,
            // 2, padding the shorter coin column with an empty cell.
            mServer.Denominations = new List<SdlCashDenominations>
            {
                denomination(SdlCashDemoninationType.Note, 50), denomination(SdlCashDemoninationType.Coin, 2),
                denomination(SdlCashDemoninationType.Note, 20), denomination(SdlCashDemoninationType.Coin, 1),
                denomination(SdlCashDemoninationType.Note, 10)
            };

            using (FennolioCashOnHand form = new FennolioCashOnHand("Anna"))
            {
                form.Show();
                DataGridView grid = find<DataGridView>(form, "dataGridViewCashOnHand");

                // Notes ascending on the left, coins on the right, then the Total row.
                Assert.Equal(new[] { "10", "20", "50", "Total" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()));
                Assert.Equal(new[] { "1", "2", "", "Total" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value.ToString()));

                // Counts go in columns 1 and 3: three 20 notes and one 50 note give 110.00, four 2
                // coins give 8.00, and the confirmed total is their sum, 118.
                grid.Rows[1].Cells[1].Value = "3";
                grid.Rows[2].Cells[1].Value = "1";
                grid.Rows[1].Cells[3].Value = "4";

                Assert.Equal("110.00", grid.Rows[3].Cells[1].Value);
                Assert.Equal("8.00", grid.Rows[3].Cells[3].Value);

                // After the one message box on confirming is answered OK, Result is OK and the
                // total is 118.
                Assert.Equal(1, answerMessageBoxes(form, DialogResult.OK, find<Button>(form, "OKButton").PerformClick));

                Assert.Equal(DialogResult.OK, form.Result);
                Assert.Equal(118m, form.TotalCashOnHand);
            }
        }

        [Fact]
        public void CashOnHand_RefusesATotalWhoseCountsDoNotAddUp()
        {
            // Rows come out as 20 note with 1 coin, then 50 note with an empty coin cell, then
            // Total.
            mServer.Denominations = new List<SdlCashDenominations>
            {
                denomination(SdlCashDemoninationType.Note, 20), denomination(SdlCashDemoninationType.Note, 50), denomination(SdlCashDemoninationType.Coin, 1)
            };

            using (FennolioCashOnHand form = new FennolioCashOnHand("Anna"))
            {
                form.Show();
                DataGridView grid = find<DataGridView>(form, "dataGridViewCashOnHand");

                // A coin count on the padded row, which has no coin denomination, cannot be valued.
                grid.Rows[0].Cells[1].Value = "3";
                grid.Rows[1].Cells[3].Value = "5";

                // The one message box is answered, yet the dialog keeps no OK result and the total
                // stays 0.
                Assert.Equal(1, answerMessageBoxes(form, DialogResult.OK, find<Button>(form, "OKButton").PerformClick));

                Assert.NotEqual(DialogResult.OK, form.Result);
                Assert.Equal(0m, form.TotalCashOnHand);
            }
        }

        [Fact]
        public void CashOnHand_KeypadTypesIntoTheSelectedCountOnly()
        {
            mServer.Denominations = new List<SdlCashDenominations> { denomination(SdlCashDemoninationType.Note, 20) };

            using (FennolioCashOnHand form = new FennolioCashOnHand("Anna"))
            {
                form.Show();
                DataGridView grid = find<DataGridView>(form, "dataGridViewCashOnHand");
                // Finds the on-form keypad's button by its caption each time it is called.
                Func<string, Button> key = k => form.Controls.OfType<FennolioKeyboard>().Single().Controls.OfType<Button>().Single(b => b.Text == k);
                grid.CurrentCell = grid.Rows[0].Cells[1];

                // Keys append digits to the selected count: 1 then 5 gives 15, and the Total row
                // shows 15 × 20 = 300.00.
                key("1").PerformClick();
                key("5").PerformClick();
                Assert.Equal("15", grid.Rows[0].Cells[1].Value);
                Assert.Equal("300.00", grid.Rows[1].Cells[1].Value);

                key("Reset").PerformClick();
                Assert.Equal("", grid.Rows[0].Cells[1].Value);

                // With the denomination column selected, a key press leaves the value 20 as it
                // was.
                grid.CurrentCell = grid.Rows[0].Cells[0];
                key("7").PerformClick();
                Assert.Equal("20", grid.Rows[0].Cells[0].Value);
            }
        }

        [Fact]
        public void Bookmarks_ShowPackageDetailsByTheVenueSettingOfEachDocument()
        {
            // With only the pro forma and invoice flags on, ProForm, Bill and TaxInvoice are
            // expected to show package details and Quote, Confirmation and QUOTELIST not.
            mServer.Venue = new SdlVenueInfo { ProFormaPackage = true, QuotationPackage = false, DepositPackage = false, InvoicePackage = true };
            BookmarkClass bookmarks = new BookmarkClass();

            Assert.True(bookmarks.mayShowPackageDetails(Enums.HTMLDocType.ProForm));
            Assert.True(bookmarks.mayShowPackageDetails(Enums.HTMLDocType.Bill));
            Assert.True(bookmarks.mayShowPackageDetails(Enums.HTMLDocType.TaxInvoice));
            Assert.False(bookmarks.mayShowPackageDetails(Enums.HTMLDocType.Quote));
            Assert.False(bookmarks.mayShowPackageDetails(Enums.HTMLDocType.Confirmation));
            Assert.False(bookmarks.mayShowPackageDetails(Enums.HTMLDocType.QUOTELIST));
        }

        [Fact]
        public void Bookmarks_StatementRowsFollowTheStatementType()
        {
            BookmarkClass bookmarks = new BookmarkClass();
            // Custom hides dates outside start to end but keeps a time late on the end day;
            // Current depends on today and on the fourth argument; All shows even a date a year
            // past the end with that argument true.
            DateTime start = new DateTime(2026, 3, 1), end = new DateTime(2026, 3, 31);

            Assert.False(bookmarks.mayNotShow(end.AddHours(23), start, end, false, FennolioWordStatementClass.StatementType.Custom));
            Assert.True(bookmarks.mayNotShow(end.AddDays(1), start, end, false, FennolioWordStatementClass.StatementType.Custom));
            Assert.True(bookmarks.mayNotShow(start.AddDays(-1), start, end, false, FennolioWordStatementClass.StatementType.Custom));

            Assert.True(bookmarks.mayNotShow(DateTime.Today.AddDays(1), start, end, false, FennolioWordStatementClass.StatementType.Current));
            Assert.True(bookmarks.mayNotShow(DateTime.Today.AddDays(-1), start, end, true, FennolioWordStatementClass.StatementType.Current));
            Assert.False(bookmarks.mayNotShow(DateTime.Today.AddDays(-1), start, end, false, FennolioWordStatementClass.StatementType.Current));

            Assert.False(bookmarks.mayNotShow(end.AddYears(1), start, end, true, FennolioWordStatementClass.StatementType.All));
        }

        /// <summary>
        /// Writes a pro forma for one guest with pLines room lines and returns the file.
        /// </summary>
        private string writeProForma(int pLines)
        {
            // The venue set below has AddressWorkCntryID 1, which matches the one cached country.
            SdlDB.CurrentApp = Enums.ShAppTypes.RES;
            SdlCache.Countries = new List<SdlCountry> { new SdlCountry { ID = 1, Name = "South Africa" } };
            SdlCache.ProductTypes = new List<SdhProductType>();
            SdlCache.Products = new List<SdhProduct>();
            SdlCache.Taxes = new List<Structs.TaxInfo>();
            mServer.Venue = new SdlVenueInfo { Name = "Lakeside Lodge", CRSAddress = "http://127.0.0.1/", ProFormaHeader = "Pro Forma Invoice", AddressWorkAddress = "1 Main Road", AddressWorkCntryID = 1 };
            SdlCache.ResetVenue();
            // Each of the pLines lines is a room night of 115 with 15 tax; the server hands them
            // back through LoadTransactionLayout.
            mServer.Lines = Enumerable.Range(1, pLines).Select(i => new SdhTransaction.sTransDispInfo
            {
                mProductID = 1, mDescription = "Room night " + i, mDateEffectiveShort = "01/03", mAmount = 115, mTax = 15, mTransacts = new List<SdhTransaction>()
            }).ToList();
            SdlContact contact = new SdlContact { ContactID = 7, Firstname = "Anna", Lastname = "Smith", AddressPostalAddress = "" };

            string folder = SdlCache.GetReportPath();
            System.IO.Directory.CreateDirectory(folder);
            // Listing the existing PDFs first lets the new file be found by difference; Single
            // fails if none or more than one was written.
            string[] before = System.IO.Directory.GetFiles(folder, "*.pdf", System.IO.SearchOption.AllDirectories);

            // Opening the written file has no PDF viewer here; the warning it gives is answered.
            answerMessageBoxes(null, DialogResult.OK, () => new FennolioPDFApplication(Enums.HTMLDocType.PROFORMA, 0, new SdhReservation { ReservationID = 123 }, null, new List<SdhTransaction>(), contact, null, false, false, false));

            return System.IO.Directory.GetFiles(folder, "*.pdf", System.IO.SearchOption.AllDirectories).Except(before).Single();
        }

        private static int pageCount(string pFile)
        {
            // Counts page objects by their /Type /Page entries; \b needs a non-word character
            // after Page, so /Pages tree nodes are not counted.
            return System.Text.RegularExpressions.Regex.Matches(System.IO.File.ReadAllText(pFile), @"/Type\s*/Page\b").Count;
        }

        [Fact]
        public void PDF_WritesTheProFormaAndCarriesLongListsOntoANewPage()
        {
            string shortDoc = writeProForma(3);
            Assert.StartsWith("%PDF", System.IO.File.ReadAllText(shortDoc));
            Assert.Equal(1, pageCount(shortDoc));

            // The file name carries the time to the second.
            System.Threading.Thread.Sleep(1100);
            // Sixty lines are expected to carry onto a second page, where three fit on one.
            Assert.Equal(2, pageCount(writeProForma(60)));
        }

        [Fact]
        public void TabGrid_TabSkipsReadOnlyCellsAndWrapsToTheFirstEditableCell()
        {
            using (Form form = new Form())
            {
                // Without the new-row line the last real row ends the grid, so Tab wraps to row 0;
                // column 2 is made read-only to be skipped.
                TabDataGridView grid = new TabDataGridView { AllowUserToAddRows = false };
                grid.Columns.Add("Product", "Product");
                grid.Columns.Add("Quantity", "Quantity");
                grid.Columns.Add("Total", "Total");
                grid.Columns[2].ReadOnly = true;
                grid.Rows.Add("Tea", "1", "10");
                grid.Rows.Add("Coffee", "2", "24");
                form.Controls.Add(grid);
                form.Show();
                grid.CurrentCell = grid.Rows[0].Cells[0];

                Func<string> tab = () =>
                {
                    // ProcessDialogKey is protected, so it is invoked by reflection with Tab, and
                    // the new current cell is read back as row,column.
                    typeof(TabDataGridView).GetMethod("ProcessDialogKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { Keys.Tab });
                    return grid.CurrentCell.RowIndex + "," + grid.CurrentCell.ColumnIndex;
                };

                // From 0,0 Tab goes to 0,1, skips read-only 0,2 to 1,0, then 1,1, and skips 1,2 to
                // wrap to 0,0.
                Assert.Equal(new[] { "0,1", "1,0", "1,1", "0,0" }, new[] { tab(), tab(), tab(), tab() });
            }
        }
    }
}
