/*
 * Tests open the GL codes, cash-up, cash-up management and stock-take variance windows against a
 * server object that answers the SelreDor contract from in-memory lists. The fixture supplies that
 * server and a client for it. Each test's constructor hands the client to SdlDB.DBServer and fills
 * SdlCache with two users, one stock product and one payment type, and Dispose empties those
 * caches again. The server matches the incoming SQL text against a few fixed patterns. It records
 * what the windows send back (codes, venue, filters, UPDATE text) in public fields that the tests
 * assert on. One server object serves every test of the class, so each test resets the fields it
 * depends on before it opens a window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using SharedUtils;
using WelroVex;
using Xunit;
using CashupManagement = BelraBex.CashupManagement;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor operations that the GL codes, cash-up, cash-up management and stock-take
    /// variance windows call, answered on this machine under the client contract's name. The two
    /// cash-up management operations carry the server's own BelraBex types, so the client's
    /// proxies must meet them on the wire.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface ICashUpStockServer
    {
        [OperationContract] SdlVenueInfo GetActiveVenue();
        [OperationContract] DataSet GetDataSet1(string pSQLstr);
        [OperationContract] DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);
        [OperationContract] int SetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);
        [OperationContract] int CountRows(string pTableName, string pWhereStr);
        [OperationContract] SdlGLCode LoadGLCode1();
        [OperationContract] List<SdlGLCode> LoadGLCodes();
        [OperationContract] bool SaveAllGLCodes(ref List<SdlGLCode> pGLCodes);
        [OperationContract] bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo);
        [OperationContract] DataTable GetIncompleteStockTakesDataTable(DateTime pDate);
        [OperationContract] decimal GetProductLastPrice(int pProductID);
        [OperationContract] decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageArea);
        [OperationContract] List<CashupManagement.CashupManagementUsers> loadCashUpManagement(CashupManagement.CashUpManagementData pData);
        [OperationContract] List<CashupManagement.ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers);
    }

    /// <summary>A day's open transactions of one user, and one stock take, held in memory.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class CashUpStockServer : ICashUpStockServer
    {
        /// <summary>ProductID or PaymentTypeID (negative), name and amount of each open transaction.</summary>
        public readonly List<Tuple<int, string, decimal>> Transactions = new List<Tuple<int, string, decimal>>();
        /// <summary>
        /// Balance on hand and units counted for product 10. The defaults give a variance of 10 -
        /// 12 = -2. A stock-take UPDATE in GetDataSet2 overwrites StockRecorded, so a saved count
        /// shows in the next SELECT.
        /// </summary>
        public decimal StockBalance = 12, StockRecorded = 10;
        /// <summary>
        /// LoadGLCodes returns this list itself, and a test replaces it before opening the window.
        /// </summary>
        public List<SdlGLCode> StoredCodes = new List<SdlGLCode>();
        /// <summary>
        /// SavedCodes and SavedVenue stay null until the window calls the matching save operation,
        /// and then hold the argument received.
        /// </summary>
        public List<SdlGLCode> SavedCodes;
        public SdlVenueInfo SavedVenue;
        /// <summary>
        /// Overwritten on every loadCashUpManagement call, so after a filter change it holds only
        /// the latest request.
        /// </summary>
        public CashupManagement.CashUpManagementData ManagementFilter;
        public List<int> ManagementUsers;
        public DateTime ManagementDate;
        /// <summary>The highest cash-up number, the dates of older cash-ups stored without a number, and the updates sent.</summary>
        public int MaxCashUpNumber;
        /// <summary>
        /// Rows of the DISTINCT DateCashedUp query, one date per row.
        /// </summary>
        public List<DateTime> UnnumberedDates = new List<DateTime>();
        /// <summary>
        /// Each SetDataSet2 call adds one entry: the SQL, a space, then the parameter values joined
        /// by commas.
        /// </summary>
        public readonly List<string> Updates = new List<string>();

        public SdlVenueInfo GetActiveVenue() { return new SdlVenueInfo { SkinType = Enums.SkinTypes.Skin1, AccountingSystem = 1, PostSummary = true }; }

        /// <summary>
        /// Builds a one-table DataSet whose columns C0, C1… take their types from the first row.
        /// With no rows it still returns one string column and zero rows, so callers reading
        /// Tables[0] get an empty table rather than nothing.
        /// </summary>
        private static DataSet table(params object[][] pRows)
        {
            DataTable result = new DataTable("T");
            // The column count comes from the first row, or is 1 when there are no rows.
            for (int c = 0; c < (pRows.Length > 0 ? pRows[0].Length : 1); c++)
                result.Columns.Add("C" + c, pRows.Length > 0 && pRows[0][c] != DBNull.Value ? pRows[0][c].GetType() : typeof(string));
            // Every row must have the first row's length, or Rows.Add throws.
            foreach (object[] row in pRows) result.Rows.Add(row);
            DataSet set = new DataSet();
            set.Tables.Add(result);
            return set;
        }

        public DataSet GetDataSet1(string pSQLstr)
        {
            // Matches the sum query for a single product or payment type; group 1 says which kind
            // of ID group 2 is.
            Match sum = Regex.Match(pSQLstr, @"^SELECT sum\(SdTransactions\.Amount\) FROM SdTransactions WHERE SdTransactions\.(ProductID|PaymentTypeID)=(\d+)");
            if (sum.Success)
            {
                // Payment types are kept under negated IDs in Transactions, so the sign picks the
                // kind. For example, PaymentTypeID=1 gives -1 and sums to -620 in the cash-up
                // test.
                int id = int.Parse(sum.Groups[2].Value) * (sum.Groups[1].Value == "ProductID" ? 1 : -1);
                return table(new object[] { Transactions.Where(t => t.Item1 == id).Sum(t => t.Item3) });
            }
            // One row per distinct product ID holding the ID and the first name twice; the cash-up
            // test's transactions give rows for products 1 and 2.
            if (pSQLstr.Contains("INNER JOIN SdlProducts ON"))
                return table(Transactions.Where(t => t.Item1 > 0).GroupBy(t => t.Item1).Select(g => new object[] { g.Key, g.First().Item2, g.First().Item2 }).ToArray());
            // Negates the payment-type IDs back to positive, and the DBNull makes column C1 a
            // string column.
            if (pSQLstr.Contains("LEFT JOIN SdlPaymentTypes"))
                return table(Transactions.Where(t => t.Item1 < 0).GroupBy(t => t.Item1).Select(g => new object[] { -g.Key, DBNull.Value, g.First().Item2, g.First().Item2 }).ToArray());
            // Needs an exact text match, unlike the prefix checks around it.
            if (pSQLstr == "SELECT MAX(CashUpNumber) FROM SdTransactions")
                return table(new object[] { MaxCashUpNumber });
            if (pSQLstr.StartsWith("SELECT DISTINCT(DateCashedUp) FROM SdTransactions WHERE DateCashedUp IS NOT NULL AND CashUpNumber IS NULL"))
                return table(UnnumberedDates.Select(d => new object[] { d }).ToArray());
            // One stock-take row for product 10, dated today, carrying the current balance and
            // count.
            if (pSQLstr.StartsWith("SELECT ProductID,StockTakeDateTime,BalanceAvailable,UnitsRecorded"))
                return table(new object[] { 10, DateTime.Today, StockBalance, StockRecorded, false, "", 0m, DBNull.Value });
            // Any other query gets an empty table rather than null.
            return table();
        }

        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            // The && means the parameter list is searched only for this UPDATE. Single throws if
            // @ProductID is missing or repeated, and the cast throws unless its value is a boxed
            // int.
            if (pSQLstr.StartsWith("UPDATE SdlStockTake SET UnitsRecorded=@UnitsRecorded") && (int)pParameters.Single(p => p.Name == "@ProductID").Value == 10)
                StockRecorded = Convert.ToDecimal(pParameters.Single(p => p.Name == "@UnitsRecorded").Value);
            // Schedule 7 matches the ScheduleID that GetIncompleteStockTakesDataTable reports, so
            // the variance window's reload finds product 10.
            if (pSQLstr.StartsWith("SELECT ProductID,BalanceAvailable,UnitsRecorded") && (int)pParameters.Single(p => p.Name == "@ScheduleID").Value == 7)
                return table(new object[] { 10, StockBalance, StockRecorded });
            return table();
        }

        public int SetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            // Always returns 0 whatever the statement does; the effect shows only in Updates.
            Updates.Add(pSQLstr + " " + string.Join(",", pParameters.Select(p => p.Value)));
            return 0;
        }
        /// <summary>
        /// Counts every held transaction whatever the table or filter, so five in the cash-up test.
        /// </summary>
        public int CountRows(string pTableName, string pWhereStr) { return Transactions.Count; }
        /// <summary>
        /// A blank code whose ID fields are all -1.
        /// </summary>
        public SdlGLCode LoadGLCode1() { return new SdlGLCode { GLCodeID = -1, GLPastelID = -1, GLAccount = "", GLAccountDescription = "", DefaultAccount = "", ReverseAccount = "", AccountingSystem = "" }; }
        public List<SdlGLCode> LoadGLCodes() { return StoredCodes; }

        public bool SaveAllGLCodes(ref List<SdlGLCode> pGLCodes)
        {
            // Keeps the list as it arrived so the test can read what the window saved; always
            // reports success.
            SavedCodes = pGLCodes;
            return true;
        }

        public bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo)
        {
            SavedVenue = pVenueInfo;
            return true;
        }

        /// <summary>Schedule 7 of store 1, counted and its variances not yet processed.</summary>
        public DataTable GetIncompleteStockTakesDataTable(DateTime pDate)
        {
            // One row whose schedule 7 ties it to the schedule answered in GetDataSet2.
            return table(new object[] { "Main Store", DateTime.Today, DateTime.Today, "Sam Moyo", DateTime.Today, "Sam Moyo", 7, true, false, 1 }).Tables[0];
        }

        /// <summary>
        /// A fixed price of 5 makes the variance cost in the stock-take test -2 x 5 = -10.00.
        /// </summary>
        public decimal GetProductLastPrice(int pProductID) { return 5m; }
        public decimal GetProductCurrentCostPrice(SdhProduct pProduct, decimal pQty, int pStorageArea) { return 5m; }

        public List<CashupManagement.CashupManagementUsers> loadCashUpManagement(CashupManagement.CashUpManagementData pData)
        {
            // Returns one day row whose employee IDs 5 and 6 are the cached users; the window
            // later sends that list to loadPerUserCashUp.
            ManagementFilter = pData;
            return new List<CashupManagement.CashupManagementUsers>
            {
                new CashupManagement.CashupManagementUsers { Date = "2026/03/14", EmployeeCount = "2", Employees = new List<int> { 5, 6 } }
            };
        }

        public List<CashupManagement.ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers)
        {
            // Keeps the day and the employee list that the window passes on, for the test to
            // compare.
            ManagementDate = pDate;
            ManagementUsers = pUsers;
            // One row of preformatted text amounts; Over is its eighteenth value and so lands in
            // sub-item 17.
            return new List<CashupManagement.ManagementUsersData>
            {
                new CashupManagement.ManagementUsersData { User = "Ann Lee", CashupNumberID = 41, CashupDate = "14:05:09", Sales = "100.00", Posting = "20.00", Expenses = "-15.00", Revenue = "105.00",
                    Cash = "-60.00", CreditCard = "-45.00", Transfer = "0.00", OtherTotalPayment = "0.00", Payout = "0.00", Grautities = "0.00", Balance = "0.00", EmployeeComissions = "0.00",
                    floatReceived = "50.00", cashupTotal = "48.50", Over = "1.50" }
            };
        }
    }

    /// <summary>
    /// The class fixture is shared by all tests of the class, while xUnit makes a new instance per
    /// test, so the constructor and Dispose run around each test.
    /// </summary>
    public class CashUpStockTests : IClassFixture<SelreDorServiceFixture<ICashUpStockServer, CashUpStockServer>>, IDisposable
    {
        private readonly CashUpStockServer mServer;

        public CashUpStockTests(SelreDorServiceFixture<ICashUpStockServer, CashUpStockServer> pFixture)
        {
            mServer = pFixture.Server;
            // Every SdlDB call from the windows goes through this client to mServer.
            SdlDB.DBServer = pFixture.Client;
            SdlDB.Active = true;
            // User 5 is the one who cashes up and user 6 is the one whose name the management row
            // shows; both IDs match the server's employee list.
            SdlCache.Users = new List<SdlUser>
            {
                new SdlUser { UserID = 5, Firstname = "Sam", Lastname = "Moyo", IsActive = true, IsSuperUser = true },
                new SdlUser { UserID = 6, Firstname = "Ann", Lastname = "Lee", IsActive = true }
            };
            // Product ID 10 is the one the stock-take rows and the UPDATE check refer to.
            SdlCache.Products = new List<SdhProduct> { new SdhProduct { ProductID = 10, Name = "Cola", Description = "Cola 330ml", IsActive = true, IsStockItem = true, SalesQuantity = 1 } };
            SdlCache.ProductTypes = new List<SdhProductType>();
            SdlCache.Payments = new List<SdlPaymentType> { new SdlPaymentType { PaymentTypeID = 1, Name = "Cash", IsActive = true } };
            SdlCache.ExpenseTypes = new List<SdlExpenseType>();
            SdlCache.Levies = new List<Structs.LevyInfo>();
            SdlCache.DatabaseTables = new List<Table>();
            new FennolioValidate();
        }

        public void Dispose()
        {
            // Leaves the caches unloaded, so later tests start without these lists.
            SdlCache.Users = null;
            SdlCache.Products = null;
            SdlCache.ProductTypes = null;
            SdlCache.Payments = null;
            SdlCache.ExpenseTypes = null;
            SdlCache.Levies = null;
            SdlCache.DatabaseTables = null;
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            // Searches all nested controls. Single throws if no control, or more than one, has
            // that name, and the cast throws on the wrong control type.
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        /// <summary>Clicks a button of the main window's ribbon and returns the window of type T that it opens.</summary>
        private static T fromRibbon<T>(string pButton) where T : Form
        {
            // The temporary main form exists only to host the ribbon, and the window the click
            // opens must stay open after that form is disposed.
            using (Form main = new Form())
            {
                main.Controls.Add(new ShUISkins.CustomRibbonControl { Dock = DockStyle.Top });
                // PerformClick does nothing unless the button can be selected, which needs the
                // form shown.
                main.Show();
                find<Button>(main, pButton).PerformClick();
            }
            // Throws unless the click left exactly one open window of type T.
            return Application.OpenForms.OfType<T>().Single();
        }

        /// <summary>Runs pAction; the modal dialog of type T that it opens is handed to pDialog once it shows.</summary>
        private static void withDialog<T>(Action<T> pDialog, Action pAction) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which keeps running
            // inside a modal ShowDialog, so Tick fires while pAction is still blocked.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
                if (dialog == null) return;
                // Stopped before the handler runs, so pDialog is called at most once.
                timer.Stop();
                pDialog(dialog);
            };
            timer.Start();
            // The timer is disposed even if pAction throws; if no dialog ever shows, pDialog is
            // simply never called.
            try { pAction(); } finally { timer.Dispose(); }
        }

        /// <summary>
        /// The stored code of the cash payment type comes back into the grid, and Save and Close
        /// writes it again as a new code of the set, with the venue's guest control account.
        /// </summary>
        [Fact]
        public void GLCodes_SavesTheCodesAndTheVenueAccounts()
        {
            // With no cached products, no product codes are listed, so the saved set can hold the
            // single payment-type code.
            SdlCache.Products = new List<SdhProduct>();
            mServer.StoredCodes = new List<SdlGLCode> { new SdlGLCode { GLCodeID = 3, PaymentTypeID = 1, ProductID = -1, ExpenseTypeID = -1, LevyID = -1, Purchase_ProductID = -1,
                GLAccount = "8400", GLAccountDescription = "Cash on hand", GLPastelID = -1, DefaultAccount = "", ReverseAccount = "", AccountingSystem = "" } };
            SuhGLCodes form = fromRibbon<SuhGLCodes>("GLCodesButton");
            find<TextBox>(form, "GuestAccountTextBox").Text = "9000";
            find<Button>(form, "buttonSaveClose").PerformClick();

            SdlGLCode saved = mServer.SavedCodes.Single();
            // The expected GLCodeID is -1 even though the stored code had 3.
            Assert.Equal(new object[] { 1, "8400", "Cash on hand", -1 }, new object[] { saved.PaymentTypeID, saved.GLAccount, saved.GLAccountDescription, saved.GLCodeID });
            Assert.Equal("9000", mServer.SavedVenue.PastelGuestControlAccount);
            Assert.True(form.IsDisposed);
        }

        /// <summary>
        /// A day of 500 and 300 in rooms and 120 at the bar, paid with 620 cash and 300 by card:
        /// the user's open cash-up totals 920 in sales and -920 in payments.
        /// </summary>
        [Fact]
        public void CashUp_ShowsTheTotalsOfTheDay()
        {
            // The server is shared, so earlier tests' transactions are cleared first.
            mServer.Transactions.Clear();
            // Room is 500 + 300 = 800; sales are 800 + 120 = 920; payments are -620 + -300 = -920.
            mServer.Transactions.AddRange(new[]
            {
                Tuple.Create(1, "Room", 500m), Tuple.Create(1, "Room", 300m), Tuple.Create(2, "Bar", 120m),
                Tuple.Create(-1, "Cash", -620m), Tuple.Create(-2, "Card", -300m)
            });
            SuhCashUp form = new SuhCashUp(5);
            form.Show();

            // Each line is keyed as sub-item 1, "/", then the item text, with sub-item 3 as its
            // amount. ToDictionary throws if two lines share a key.
            Dictionary<string, string> lines = find<ListView>(form, "TransactionListView").Items.Cast<ListViewItem>()
                .ToDictionary(i => i.SubItems[1].Text + "/" + i.Text, i => i.SubItems[3].Text);
            Assert.Equal("800.00", lines["Room/Room"]);
            Assert.Equal("920.00", lines["Total Sales/Sales"]);
            Assert.Equal("-620.00", lines["Cash/Cash"]);
            Assert.Equal("-920.00", lines["Total Payments Received/Payments"]);
            Assert.True(find<Button>(form, "CashUpButton").Enabled);
            form.Close();
        }

        /// <summary>
        /// Older cash-ups of 1 and 2 March stored only their date, beside numbered cash-ups up to
        /// 40: opening the cash-up numbers them 41 and 42, not again from 1.
        /// </summary>
        [Fact]
        public void CashUp_NumbersOlderCashUpsAfterTheHighestNumber()
        {
            mServer.Transactions.Clear();
            mServer.Updates.Clear();
            // With 40 as the highest number, the two unnumbered dates should get 41 and 42 in date
            // order.
            mServer.MaxCashUpNumber = 40;
            mServer.UnnumberedDates = new List<DateTime> { new DateTime(2026, 3, 1, 18, 0, 0), new DateTime(2026, 3, 2, 18, 0, 0) };
            try
            {
                // Constructing the window is enough to send the numbering updates; it is never
                // shown.
                new SuhCashUp(5).Dispose();
            }
            finally
            {
                // Restored even if the constructor throws, so later tests see no unnumbered dates.
                mServer.UnnumberedDates = new List<DateTime>();
            }

            // Built the same way SetDataSet2 records an update, with the date formatted by the
            // same culture on both sides.
            Assert.Equal(new[] { "UPDATE SdTransactions SET CashUpNumber=41 WHERE DateCashedUp=@DateCashedUp " + new DateTime(2026, 3, 1, 18, 0, 0),
                "UPDATE SdTransactions SET CashUpNumber=42 WHERE DateCashedUp=@DateCashedUp " + new DateTime(2026, 3, 2, 18, 0, 0) }, mServer.Updates);
        }

        /// <summary>
        /// The days of today's cash-ups for all users and sources, then the cash-ups of the chosen
        /// day for its employees, each row keyed by its cash-up number and the user who cashed up.
        /// </summary>
        [Fact]
        public void CashUpManagement_ListsTheDaysAndTheirCashUps()
        {
            SuhCashUpManagement form = new SuhCashUpManagement();
            // Showing the window sends its first filter, which the next assertions read.
            form.Show();
            Assert.Equal("< ALL >", mServer.ManagementFilter.UserDesc);
            Assert.Equal(DateTime.Today, mServer.ManagementFilter.FromDate.Date);
            Assert.True(mServer.ManagementFilter.AccomChecked == find<CheckBox>(form, "AccomCheckBox").Checked && mServer.ManagementFilter.ShowAllEnabled);

            ListView days = find<ListView>(form, "CashUpListView");
            Assert.Equal(new[] { "2026/03/14", "2" }, days.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray());
            // The generate button acts on the selected day row.
            days.Items[0].Selected = true;
            find<Button>(form, "GenerateButton").PerformClick();

            // The day row's text comes back as a DateTime at midnight.
            Assert.Equal(new DateTime(2026, 3, 14), mServer.ManagementDate);
            Assert.Equal(new[] { 5, 6 }, mServer.ManagementUsers);
            ListViewItem row = find<ListView>(form, "UsersListView").Items.Cast<ListViewItem>().Single();
            Assert.Equal(new[] { "Ann Lee", "41", "14:05:09", "100.00" }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(s => s.Text).ToArray());
            // Sub-item 17 is the row's Over value.
            Assert.Equal("1.50", row.SubItems[17].Text);
            // The Tag pairs cash-up number 41 with user 6, the cached user whose name the row
            // shows.
            Assert.Equal(new KeyValuePair<int, int>(41, 6), row.Tag);

            // One user's cash-ups are asked for by that user, with the source filters off.
            find<ComboBox>(form, "UsersComboBox").Text = "Ann Lee";
            // Setting the text alone triggers a new request, so the filter already holds the
            // chosen user.
            Assert.Equal(new object[] { 6, "Ann Lee", false }, new object[] { mServer.ManagementFilter.UserID, mServer.ManagementFilter.UserDesc, mServer.ManagementFilter.AccomEnabled });
            form.Close();
        }

        /// <summary>
        /// The ribbon opens the stock take awaiting its variances: 12 Cola on hand and 10 counted is a
        /// variance of -2 at a cost of 5. Adjusting the count to 11 saves it to the stock-take list,
        /// and the reload shows -1 with the reason given.
        /// </summary>
        [Fact]
        public void StockTakeVariance_ShowsAndAdjustsTheVariance()
        {
            // Reset because an earlier run of this test leaves the saved count of 11 in the shared
            // server.
            mServer.StockBalance = 12;
            mServer.StockRecorded = 10;
            StockTakeVariance form = fromRibbon<StockTakeVariance>("StockTakeVarianceButton");
            ListView list = find<ListView>(form, "VarianceListView");
            // Counted 10 against 12 on hand gives -2, shown with the product's unit.
            Assert.Equal("-2 x Units", list.Items[0].SubItems[7].Text);
            // -2 units at the cost of 5 gives -10.00.
            Assert.Equal("-10.00", list.Items[0].SubItems[14].Text);

            // The adjust button opens the dialog modally, so its checks run from withDialog's
            // timer while PerformClick is still blocked.
            withDialog<StockTakeAdjustVariance>(d =>
            {
                DataGridView grid = find<DataGridView>(d, "VarianceDataGridView");
                Assert.Equal(new object[] { "Cola", "12", "10", "5.00" }, Enumerable.Range(0, 4).Select(c => grid.Rows[0].Cells[c].Value).ToArray());
                // Saving 11 reaches the stock-take UPDATE and sets StockRecorded, so the reload
                // shows 11 - 12 = -1.
                grid.Rows[0].Cells[2].Value = "11";
                grid.Rows[0].Cells[4].Value = "Breakage";
                find<Button>(d, "SaveButton").PerformClick();
            }, () => find<Button>(form, "AdjustVariancesBtn").PerformClick());

            Assert.Equal(11m, mServer.StockRecorded);
            Assert.Equal("-1 x Units", list.Items[0].SubItems[7].Text);
            Assert.Equal("Breakage", list.Items[0].SubItems[9].Text);
            form.Close();
        }
    }
}
