/*
 * Drives the goods-received, goods-return and reminders forms through their controls, against a
 * WCF service answered on this machine under the client contract's name. GoodsReceiveServer
 * answers each call with fixed data and keeps what the forms send in public fields the cases
 * assert on: header, details, goods on hand, totals, product, contact, SMS and SQL text. The class
 * shares one fixture; each case's constructor points SdlDB at the fixture's client and fills the
 * static caches, which Dispose clears. ShowDialog blocks the calling code, so withDialogs works
 * modal dialogs from a timer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using WelroVex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor operations that the goods-received form and the reminders form call, answered
    /// on this machine under the client contract's name.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IGoodsReceiveServer
    {
        /// <summary>
        /// Each operation has to match the client's by name and signature, because the contract
        /// Name and Namespace are what tie the two together.
        /// </summary>
        [OperationContract]
        SdlVenueInfo GetActiveVenue();

        [OperationContract]
        List<Structs.AccountsStruct> LoadAllAccounts();

        [OperationContract]
        SdlAccount LoadAccount(int pAccountID);

        [OperationContract]
        SdlContact LoadContact(int pContactID);

        [OperationContract]
        DataSet GetDataSet1(string pSQLstr);

        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);

        [OperationContract]
        int SetDataSet1(string pSQLstr);

        [OperationContract]
        SMSMessage LoadSMSMessage();

        [OperationContract]
        SMSRecipient LoadSMSRecipient();

        [OperationContract]
        bool SendSMS(SMSMessage pMessage, int pActiveUserID, string pName, string pNumber);

        [OperationContract]
        int CountRows(string pTableName, string pWhereStr);

        [OperationContract]
        int CountRows1(string pTableName, DateTime pDate, string pWhereStr, string pDateParameter);

        [OperationContract]
        GoodsReceivedHeader LoadGoodsReceivedHeader();

        [OperationContract]
        bool SaveGoodsReceivedHeader(ref GoodsReceivedHeader pHeader, string pOrderNumber);

        [OperationContract]
        SdhProduct LoadProduct2();

        [OperationContract]
        bool SaveProduct(ref SdhProduct pProduct);

        [OperationContract]
        List<SdhProduct> LoadAllProducts();

        [OperationContract]
        bool SaveContact(ref SdlContact pContact, int pActiveUserID);

        [OperationContract]
        bool SaveGoodsReceivedDetails(List<Structs.DetailsStruct> pDetails);

        [OperationContract]
        bool SaveGoodsOnHand(GoodsOnHand pGoodsOnHand, int pOldNumUnits);

        [OperationContract]
        bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal);

        [OperationContract]
        bool ReloadProducts();

        [OperationContract]
        void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID);
    }

    /// <summary>
    /// With a single instance, the fixture's Server is the object that answers every call, so
    /// fields set during a call are visible to the case. Without UseSynchronizationContext = false,
    /// calls would be queued to the UI thread, which is waiting on the call itself.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class GoodsReceiveServer : IGoodsReceiveServer
    {
        /// <summary>
        /// The rows every parameterised query returns; this is null until a case sets it.
        /// </summary>
        public DataSet Contacts;
        public GoodsReceivedHeader Header;
        public List<Structs.DetailsStruct> Details;
        /// <summary>
        /// One entry is added for each SaveGoodsOnHand call, so a case can count the rows saved.
        /// </summary>
        public readonly List<GoodsOnHand> GoodsOnHand = new List<GoodsOnHand>();
        public double OrderTotal;
        public double OrderTaxTotal;
        public string SmsText;
        public string SmsNumber;
        public SdhProduct Product;
        public SdlContact Contact;
        public int SavedBy;
        /// <summary>
        /// SQL text from GetDataSet1 and SetDataSet1 is collected here, so a case can count the
        /// statements sent after clearing the list.
        /// </summary>
        public readonly List<string> Sql = new List<string>();

        public SdlVenueInfo GetActiveVenue() { return new SdlVenueInfo { SkinType = Enums.SkinTypes.Skin1 }; }

        public List<Structs.AccountsStruct> LoadAllAccounts()
        {
            // One guest account of type 2 and one supplier of type 11; the supplier picker in
            // enterInvoice expects to list exactly one of them.
            return new List<Structs.AccountsStruct>
            {
                new Structs.AccountsStruct { mAccountID = 3, mName = "A Guest", mIsActive = true, mAccountTypeID = 2 },
                new Structs.AccountsStruct { mAccountID = 7, mName = "Acme Supplies", mIsActive = true, mAccountTypeID = 11 }
            };
        }

        public SdlAccount LoadAccount(int pAccountID) { return new SdlAccount { accountID = pAccountID, name = "Acme Supplies" }; }
        public SdlContact LoadContact(int pContactID) { return new SdlContact { ContactID = pContactID, Firstname = "Ann", Lastname = "Lee", TelNumberCell = "082 555 0101" }; }
        /// <summary>
        /// Unparameterised queries are recorded and answered with no data set.
        /// </summary>
        public DataSet GetDataSet1(string pSQLstr) { Sql.Add(pSQLstr); return null; }
        /// <summary>
        /// The SQL and its parameters are ignored, and every parameterised read returns Contacts.
        /// </summary>
        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters) { return Contacts; }

        /// <summary>Every statement fails, as on a lost connection or a locked table.</summary>
        public int SetDataSet1(string pSQLstr)
        {
            // The statement is recorded before the throw, so a refused statement still counts in
            // Sql.
            Sql.Add(pSQLstr);
            throw new InvalidOperationException("Timeout expired");
        }

        public SMSMessage LoadSMSMessage() { return new SMSMessage { toSendDateField = new List<TimeSpan>() }; }
        public SMSRecipient LoadSMSRecipient() { return new SMSRecipient(); }

        public bool SendSMS(SMSMessage pMessage, int pActiveUserID, string pName, string pNumber)
        {
            // Keeps the message body and the number it went to, for the SMS assertions.
            SmsText = pMessage.dataField;
            SmsNumber = pNumber;
            return true;
        }

        public int CountRows(string pTableName, string pWhereStr) { return 0; }
        public int CountRows1(string pTableName, DateTime pDate, string pWhereStr, string pDateParameter) { return 0; }
        public GoodsReceivedHeader LoadGoodsReceivedHeader() { return new GoodsReceivedHeader(); }

        public bool SaveGoodsReceivedHeader(ref GoodsReceivedHeader pHeader, string pOrderNumber)
        {
            // The header keeps what the form sent, for assertions on the saved entry.
            Header = pHeader;
            return true;
        }

        public SdhProduct LoadProduct2() { return new SdhProduct { ProductID = -1 }; }

        public bool SaveProduct(ref SdhProduct pProduct)
        {
            Product = pProduct;
            // Writes id 11 back through the ref parameter, so the form sees the saved product with
            // an id.
            pProduct.ProductID = 11;
            return true;
        }

        /// <summary>
        /// Returns only the last saved product, so this holds null before any SaveProduct call.
        /// </summary>
        public List<SdhProduct> LoadAllProducts() { return new List<SdhProduct> { Product }; }

        public bool SaveContact(ref SdlContact pContact, int pActiveUserID)
        {
            Contact = pContact;
            SavedBy = pActiveUserID;
            return true;
        }

        public bool SaveGoodsReceivedDetails(List<Structs.DetailsStruct> pDetails)
        {
            Details = pDetails;
            return true;
        }

        public bool SaveGoodsOnHand(GoodsOnHand pGoodsOnHand, int pOldNumUnits)
        {
            // Each saved row is appended to GoodsOnHand.
            GoodsOnHand.Add(pGoodsOnHand);
            return true;
        }

        public bool UpdateOrderTotals(string pOrderNumber, double pOrderTotal, double pOrderTaxTotal)
        {
            // Keeps the totals the form computed, for comparison with the worked figures.
            OrderTotal = pOrderTotal;
            OrderTaxTotal = pOrderTaxTotal;
            return true;
        }

        public bool ReloadProducts() { return false; }
        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID) { }
    }

    /// <summary>
    /// The class fixture is created once for all cases here; Dispose runs after each case.
    /// </summary>
    public class GoodsReceiveTests : IClassFixture<SelreDorServiceFixture<IGoodsReceiveServer, GoodsReceiveServer>>, IDisposable
    {
        private readonly GoodsReceiveServer mServer;

        public GoodsReceiveTests(SelreDorServiceFixture<IGoodsReceiveServer, GoodsReceiveServer> pFixture)
        {
            mServer = pFixture.Server;
            // Routes the program's database calls to the fixture's proxy, and through it to
            // GoodsReceiveServer.
            SdlDB.DBServer = pFixture.Client;
            SdlDB.Active = true;
            // User 5 is the only user; the header and contact saves later report 5 as the saving
            // user.
            SdlCache.Users = new List<SdlUser> { new SdlUser { UserID = 5, Firstname = "Sam", IsActive = true, IsSuperUser = true } };
            // The combo box index 1 selects Bar, whose id, 2, the saved header and goods on hand
            // carry.
            SdlCache.StorageAreas = new List<StorageArea> { new StorageArea { AreaID = 1, Name = "Main Store", IsActive = true }, new StorageArea { AreaID = 2, Name = "Bar", IsActive = true } };
            // Cola, id 10, is the first product offered in the product select dialog, where
            // enterInvoice checks item 0.
            SdlCache.Products = new List<SdhProduct> { new SdhProduct { ProductID = 10, Name = "Cola", IsActive = true, IsStockItem = true, CanBePurchased = true } };
            SdlCache.ProductTypes = new List<SdhProductType>();
            SdlCache.DatabaseTables = new List<Table>();
            // The main window creates the one validator at its start.
            new FennolioValidate();
        }

        public void Dispose()
        {
            // Sets the static caches back to null after each case. The fields on the shared server
            // object are not reset.
            SdlCache.Users = null;
            SdlCache.StorageAreas = null;
            SdlCache.Products = null;
            SdlCache.ProductTypes = null;
            SdlCache.DatabaseTables = null;
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            // Controls.Find searches nested controls. Single throws unless exactly one control has
            // the name, which catches a wrong or duplicated name.
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        /// <summary>
        /// Runs pAction; each modal dialog of type T it opens is handed to pDialog once it shows,
        /// and message boxes are answered with Yes.
        /// </summary>
        private static void withDialogs<T>(Action<T> pDialog, Action pAction) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which a modal dialog
            // keeps running, so the handler runs while pAction is blocked in ShowDialog.
            Timer timer = new Timer { Interval = 50 };
            // A form is acted on only once; without this list a dialog could be answered again on
            // every tick before it closes.
            List<Form> handled = new List<Form>();
            timer.Tick += (s, e) =>
            {
                // The open forms are copied with ToList first, because closing a form changes
                // Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !handled.Contains(f)).ToList())
                {
                    handled.Add(f);
                    // Setting DialogResult on a modal form closes it with that result, so a form
                    // of this type name returns Yes.
                    if (f.GetType().Name == "MessageBoxForm")
                        f.DialogResult = DialogResult.Yes;
                    else if (f is T)
                        pDialog((T)f);
                }
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                // The timer is stopped in finally, so a failing action does not leave it running
                // into the next case.
                timer.Stop();
                timer.Dispose();
            }
        }

        private static DataSet contacts()
        {
            DataTable table = new DataTable("Contacts");
            // Birthdate and LastArrival are typed as DateTime, RedFlag as bool, and Stays and
            // ContactID as int; every other column is a string.
            foreach (string c in new[] { "Firstname", "Lastname", "Birthdate", "EmailAddress", "RedFlag", "LastArrival", "Stays", "ContactID" })
                table.Columns.Add(c, c == "Birthdate" || c == "LastArrival" ? typeof(DateTime) : c == "RedFlag" ? typeof(bool) : c == "Stays" || c == "ContactID" ? typeof(int) : typeof(string));
            // The birthday falls on the first of the current month, so the row lands in the
            // birthday list in whatever month the case runs. The contact id is 42.
            table.Rows.Add("Ann", "Lee", new DateTime(1980, DateTime.Today.Month, 1), "ann@mail.example", false, new DateTime(2020, 1, 1), 2, 42);
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        /// <summary>
        /// A supplier invoice of 10 Cola for 1150 incl at 15%, with a discount of 50 and a delivery
        /// of 100 both entered tax-exclusive: 1150 - 57.50 + 115 = 1207.50, of which tax is 150 -
        /// 7.50 + 15 = 157.50. Saving writes the header, the line at its net unit price of 100, the
        /// goods on hand in the chosen store, and the totals.
        /// </summary>
        [Fact]
        public void GoodsReceive_SavesTheEntryWithItsTotals()
        {
            GoodsReceive form = enterInvoice();

            // This call drives no dialog of its own; it only answers message boxes with Yes.
            withDialogs<Form>(d => { }, () => find<Button>(form, "SaveCloseButton").PerformClick());
            Assert.False(form.Visible);

            // The reference box text "INV1" ends up in OrderNumber, and the order box text "ORD1"
            // ends up in InvoiceNumber.
            Assert.Equal("INV1", mServer.Header.OrderNumber);
            Assert.Equal("ORD1", mServer.Header.InvoiceNumber);
            Assert.Equal(7, mServer.Header.Supplier.accountID);
            Assert.Equal(2, mServer.Header.StorageAreaID);
            Assert.Equal(5, mServer.Header.UserID);
            // The delivery of 100 is tax-exclusive at 15%, so its tax is 15.
            Assert.Equal(15m, mServer.Header.DeliveryTaxAmount);
            // 1150 including tax at 15% is 1150 / 1.15 = 1000, and that over 10 units is a net
            // unit price of 100.
            Assert.Equal(100m, mServer.Details.Single().UnitPrice);
            Assert.Equal(10m, mServer.Details.Single().UnitsReceived);
            GoodsOnHand goods = mServer.GoodsOnHand.Single();
            // One goods-on-hand row is saved: entry INV1, product 10 in area 2, 10 units at 100.
            Assert.Equal(new object[] { "INV1", 10, 2, 10m, 100.0 }, new object[] { goods.OrderNumber, goods.ProductID, goods.StorageAreaID, goods.UnitsReceived, goods.UnitPrice });
            Assert.Equal(1207.50, mServer.OrderTotal, 2);
            Assert.Equal(157.50, mServer.OrderTaxTotal, 2);
        }

        /// <summary>An entry saved with Save keeps its header when the window is then closed.</summary>
        [Fact]
        public void GoodsReceive_KeepsTheSavedEntryOnClose()
        {
            GoodsReceive form = enterInvoice();
            // The list is cleared so that only statements sent by Save and Cancel are counted.
            mServer.Sql.Clear();

            // SaveButton_Click is private, so it is invoked by reflection with a null sender.
            withDialogs<Form>(d => { }, () => typeof(GoodsReceive).GetMethod("SaveButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }));
            Assert.Equal("INV1", mServer.Header.OrderNumber);
            withDialogs<Form>(d => { }, () => find<Button>(form, "ButtonCancel").PerformClick());

            Assert.False(form.Visible);
            // SetDataSet1 records before it throws, so an empty list shows that closing sent no
            // statement at all.
            Assert.Empty(mServer.Sql);
        }

        /// <summary>
        /// Renaming a viewed entry's reference that the database refuses tells the user, closes the
        /// wait dialog and keeps the header open.
        /// </summary>
        [Fact]
        public void GoodsReceive_ReportsAFailedReferenceRename()
        {
            GoodsReceive form = new GoodsReceive();
            // These private fields make the form show the earlier entry INV1 of supplier 7, as a
            // view of a saved entry would.
            typeof(GoodsReceive).GetField("mViewPrevEntry", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
            typeof(GoodsReceive).GetField("mOrderNumber", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, "INV1");
            typeof(GoodsReceive).GetField("mAccount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new SdlAccount { accountID = 7, name = "Acme Supplies" });
            form.Show();
            // A new reference, INV2, for the viewed entry makes the header save a rename.
            find<TextBox>(form, "RefNoTextBox").Text = "INV2";
            mServer.Sql.Clear();

            // If the product select dialog opens, it is closed without a choice.
            withDialogs<GoodsRecieveProductSelect>(d => d.Close(), () => find<Button>(form, "SaveHeaderButton").PerformClick());

            // Exactly one statement, the rename, reached the database, and SetDataSet1 refused it
            // by throwing.
            Assert.Single(mServer.Sql);
            Assert.True(find<GroupBox>(form, "HeaderGroupBox").Visible);
            Assert.False(find<Panel>(form, "DetailsPanel").Visible);
            // The wait dialog is held in a private field, so reflection reads it to check that it
            // was hidden after the failure.
            Assert.False(((Form)typeof(GoodsReceive).GetField("wait", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Visible);
            Assert.Equal(Cursors.Default, form.Cursor);
            form.Close();
        }

        /// <summary>A cleared delivery cost is refused with a message and the header stays open.</summary>
        [Fact]
        public void GoodsReceive_RefusesAnEmptyDeliveryCost()
        {
            GoodsReceive form = new GoodsReceive();
            form.Show();
            find<TextBox>(form, "RefNoTextBox").Text = "INV3";
            // Clearing the delivery box, rather than entering a number, is what the header save
            // must refuse.
            find<TextBox>(form, "DeliveryTextBox").Text = "";

            withDialogs<Form>(d => { }, () => find<Button>(form, "SaveHeaderButton").PerformClick());

            Assert.True(find<GroupBox>(form, "HeaderGroupBox").Visible);
            Assert.False(find<Panel>(form, "DetailsPanel").Visible);
            form.Close();
        }

        /// <summary>
        /// The entry of GoodsReceive_SavesTheEntryWithItsTotals, typed into a new window up to its
        /// grid.
        /// </summary>
        private GoodsReceive enterInvoice()
        {
            GoodsReceive form = new GoodsReceive();
            form.Show();
            // 15% is the tax rate all of the entry's figures are worked with.
            find<TextBox>(form, "InvTaxPercTextBox").Text = "15";
            withDialogs<SuhAccountsContacts>(d =>
            {
                ListBox list = find<ListBox>(d, "AccountsListBox");
                // Of the two accounts the server returns, the picker lists only the supplier.
                Assert.Equal(1, list.Items.Count);
                list.SelectedIndex = 0;
                find<Button>(d, "OKButton").PerformClick();
            }, () => find<Button>(form, "ChangeSupplierButton").PerformClick());
            Assert.Equal("Acme Supplies", find<TextBox>(form, "SupplierNameTextBox").Text);

            find<TextBox>(form, "RefNoTextBox").Text = "INV1";
            find<TextBox>(form, "OrderNoTextBox").Text = "ORD1";
            // Index 1 is Bar, with area id 2.
            find<ComboBox>(form, "StorageAreaComboBox").SelectedIndex = 1;
            find<TextBox>(form, "DeliveryTextBox").Text = "100";
            // With both include-tax boxes cleared, the delivery of 100 and the discount of 50 are
            // entered exclusive of tax and get 15% added.
            find<CheckBox>(form, "DeliveryIncludeTaxCheckBox").Checked = false;
            find<TextBox>(form, "SupplierDiscountTextBox").Text = "50";
            find<CheckBox>(form, "DiscountIncludeTaxCheckBox").Checked = false;
            withDialogs<GoodsRecieveProductSelect>(d =>
            {
                ((CheckedListBox)d.Controls.Find("ProductsListBox", true).Single()).SetItemChecked(0, true);
                find<Button>(d, "OKButton").PerformClick();
            }, () => find<Button>(form, "SaveHeaderButton").PerformClick());

            DataGridView grid = find<DataGridView>(form, "OrderDataGrid");
            Assert.Equal(1, grid.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
            type(grid, "hdrNumUnits", 10);
            // The line total is entered as 1150 including tax.
            type(grid, "hdrTotal", "1150");

            // The discount is 50 × 1.15 = 57.50 and the delivery is 100 × 1.15 = 115.
            Assert.Equal(57.50, total(form, "LessDiscountTextBox"), 2);
            Assert.Equal(115.00, total(form, "PlusDeliveryTextBox"), 2);
            Assert.Equal(1207.50, total(form, "InvoiceTotalTextBox"), 2);
            Assert.Equal(157.50, total(form, "InvoiceTaxTextBox"), 2);
            // The total without tax is 1207.50 - 157.50 = 1050.
            Assert.Equal(1050.00, total(form, "InvoiceTotalExclTextBox"), 2);
            return form;
        }

        /// <summary>Add New Product saves a purchasable stock product of the chosen type and puts it on the entry.</summary>
        [Fact]
        public void GoodsReceive_AddsANewProductToTheEntry()
        {
            // One product type, so index 0 in the new product's type combo box picks type 4.
            SdlCache.ProductTypes = new List<SdhProductType> { new SdhProductType { ProductTypeID = 4, Name = "Beverages" } };
            GoodsReceive form = new GoodsReceive();
            form.Show();
            // Add New Product's click handler: the button shows only once a header is saved.
            withDialogs<SuhProduct>(d =>
            {
                // Names the new product and picks type 4 before OK saves it through SaveProduct.
                find<TextBox>(d, "NameTextBox").Text = "Lemonade";
                find<ComboBox>(d, "ProductTypeComboBox").SelectedIndex = 0;
                find<Button>(d, "OKButton").PerformClick();
            }, () => typeof(GoodsReceive).GetMethod("AddProductButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }));

            // The saved product carries the name and type, and is active, a stock item and
            // purchasable.
            Assert.Equal(new object[] { "Lemonade", 4, true, true, true }, new object[] { mServer.Product.Name, mServer.Product.ProductTypeID, mServer.Product.IsActive, mServer.Product.IsStockItem, mServer.Product.CanBePurchased });
            // The grid's first row shows the new product after the save.
            Assert.Equal("Lemonade", find<DataGridView>(form, "OrderDataGrid").Rows[0].Cells["hdrProduct"].Value);
            form.Close();
        }

        /// <summary>
        /// Sets the first row's cell as a finished edit does, with the row current; the current cell
        /// stays on the read-only product column so no open editor writes an old value back.
        /// </summary>
        private static void type(DataGridView pGrid, string pColumn, object pValue)
        {
            pGrid.CurrentCell = pGrid.Rows[0].Cells["hdrProduct"];
            pGrid.Rows[0].Cells[pColumn].Value = pValue;
        }

        private static double total(Form pForm, string pTextBox)
        {
            // Strips every character other than digits, points and minus signs, then parses with
            // the invariant culture; "1,207.50" becomes 1207.50.
            return double.Parse(System.Text.RegularExpressions.Regex.Replace(find<TextBox>(pForm, pTextBox).Text, "[^0-9.-]", ""), System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ReturnSplit_MustAddUpToTheUnitsReturned()
        {
            // Grid rows 0 and 1 are storage areas 1 and 2 from the cache.
            GoodsReturnByStorageArea form = new GoodsReturnByStorageArea(10, "INV1", 5, null);
            form.Show();
            DataGridView grid = find<DataGridView>(form, "AreasDataGrid");
            grid.Rows[0].Cells["hdrUnitsToReturn"].Value = "2";
            grid.Rows[1].Cells["hdrUnitsToReturn"].Value = "2";
            // A split of 2 + 2 = 4 does not add up to the units returned, so it is refused and
            // ReturnData stays null.
            withDialogs<Form>(d => { }, () => find<Button>(form, "OKButton").PerformClick());
            Assert.Null(form.ReturnData);

            grid.Rows[1].Cells["hdrUnitsToReturn"].Value = "3";
            // This click is not wrapped in withDialogs: 2 + 3 = 5 adds up, so no message box is
            // expected, and one would block the case.
            find<Button>(form, "OKButton").PerformClick();
            // ReturnData lists each area in grid order with its units, as "areaID:units".
            Assert.Equal(new[] { "1:2", "2:3" }, form.ReturnData.Select(r => r.StorageAreaID + ":" + r.UnitsToReturn).ToArray());
            form.Close();
        }

        /// <summary>The SMS button of a birthday sends the birthday greeting to the contact's cell.</summary>
        [Fact]
        public void Reminders_SendsTheBirthdaySMSToTheContact()
        {
            mServer.Contacts = contacts();
            SuhReminders form = new SuhReminders();
            form.Show();
            ListView list = find<ListView>(form, "BirthdayListView");
            Assert.Equal(1, list.Items.Count);
            list.Items[0].Selected = true;
            // Both the selection and the focus are set on the one birthday row the buttons act on.
            list.FocusedItem = list.Items[0];

            // The send dialog's Send button is clicked as soon as the dialog shows.
            withDialogs<FennolioSendSMS>(d => find<Button>(d, "SendButton").PerformClick(),
                () => find<Button>(form, "BirthdaySMSButton").PerformClick());

            // The greeting uses the first and last name. The number comes from LoadContact,
            // because the contacts data set has no cell number column.
            Assert.Equal("Happy Birthday Ann Lee", mServer.SmsText);
            Assert.Equal("082 555 0101", mServer.SmsNumber);
            form.Close();
        }

        /// <summary>29 February of a leap year, picked in a year without one, becomes the last day of February.</summary>
        [Fact]
        public void Reminders_Takes29FebruaryOfALeapYear()
        {
            mServer.Contacts = contacts();
            SuhReminders form = new SuhReminders();
            form.Show();
            DateTimePicker start = find<DateTimePicker>(form, "DateTimePickerStartDate");

            // 29 February 2024 is picked in the date picker.
            start.Value = new DateTime(2024, 2, 29);

            // The picked date should land on the last day of February in the current year: the
            // 28th, or the 29th in a leap year.
            Assert.Equal(new DateTime(DateTime.Now.Year, 2, DateTime.DaysInMonth(DateTime.Now.Year, 2)), start.Value);
            form.Close();
        }

        /// <summary>Opening a birthday's contact and changing the email saves the contact with it.</summary>
        [Fact]
        public void Reminders_SavesTheOpenedContact()
        {
            // The birthday row carries contact id 42, which the Open button loads.
            mServer.Contacts = contacts();
            SuhReminders form = new SuhReminders();
            form.Show();
            ListView list = find<ListView>(form, "BirthdayListView");
            list.Items[0].Selected = true;
            list.FocusedItem = list.Items[0];

            withDialogs<SuhContact>(d =>
            {
                // Only the email is changed in the opened contact.
                find<TextBox>(d, "EmailTextBox").Text = "ann.lee@mail.example";
                find<Button>(d, "OKButton").PerformClick();
            }, () => find<Button>(form, "BirthdayOpenButton").PerformClick());

            // The id comes from the data set row, the names and cell number from LoadContact, the
            // email from the edit, and the saving user is 5.
            Assert.Equal(new object[] { 42, "Ann", "Lee", "ann.lee@mail.example", "082 555 0101", 5 }, new object[] { mServer.Contact.ContactID, mServer.Contact.Firstname, mServer.Contact.Lastname, mServer.Contact.EmailAddress, mServer.Contact.TelNumberCell, mServer.SavedBy });
            form.Close();
        }
    }
}
