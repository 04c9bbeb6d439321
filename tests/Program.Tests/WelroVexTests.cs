/*
 * Hosts in-process, on a free loopback port, the data service operations and CRS web service calls
 * the WelroVex setup forms use, then drives those forms and checks what they send. The server
 * records each call in public fields: the saved venue and fields, SQL and procedure text with
 * their parameters, activity descriptions, and an ordered upload log. It answers from fields the
 * tests set beforehand. Each test fills the server, shows a form, clicks its buttons and asserts
 * on what was recorded. One fixture and its server serve every test of the class, so tests reset
 * what they change, and static caches are cleared in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using WelroVex;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor operations the setup forms of WelroVex call, answered on this machine under
    /// the client contract's name, so SdlDB.DBServer reaches them as it reaches the server.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IWelroVexServer
    {
        /// <summary>
        /// WCF builds each default action from the contract name, its namespace and the operation
        /// name, so every operation must keep the client's name for its messages to reach it.
        /// </summary>
        [OperationContract]
        SdlVenueInfo GetActiveVenue();

        [OperationContract]
        List<SdlVenueInfo> LoadAllVenues();

        [OperationContract]
        bool MayExecuteApp(int pAppEnumID);

        [OperationContract]
        bool ShareContactDataBase();

        [OperationContract]
        bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo);

        [OperationContract]
        List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData();

        [OperationContract]
        void SaveCheckInAppFieldsData(List<SdlVenueInfo.CheckInAppFieldsData> pFieldsData);

        [OperationContract]
        Structs.Survey GetSurvey(string pBDCReviewID);

        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);

        [OperationContract]
        DataSet GetDataSetStoredProcedure2(string pName, List<Structs.DBParam> pParameters);

        [OperationContract]
        void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID);

        [OperationContract]
        List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities();

        [OperationContract]
        List<WebRoomType> GetWebRoomTypes(int pVenueID);

        [OperationContract]
        bool UploadRoomTypeInfo(out string pMessage, WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages);

        [OperationContract]
        bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID);
    }

    /// <summary>The CRS web service call of the uploaded rules list, answered on this machine.</summary>
    [ServiceContract(Name = "PMS2WEBSoap", Namespace = "http://tempuri.org/")]
    [XmlSerializerFormat]
    public interface IWelroVexCrs
    {
        /// <summary>
        /// The explicit actions are the namespace followed by the operation name, with no contract
        /// segment, and XmlSerializerFormat matches the classic web service encoding these calls
        /// use.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetVenueChannelRateRules")]
        bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, int pCompanyRateID, ref byte[] pData);

        [OperationContract(Action = "http://tempuri.org/DownloadVenueChannels")]
        bool DownloadVenueChannels(int pVenueID, ref byte[] pData);

        [OperationContract(Action = "http://tempuri.org/DownloadVenueProducts")]
        bool DownloadVenueProducts(int pVenueID, ref byte[] pData);

        [OperationContract(Action = "http://tempuri.org/DeleteVenueRates")]
        bool DeleteVenueRates(int pVenueID);

        [OperationContract(Action = "http://tempuri.org/UpdateChannelVenueRateInfoNew")]
        bool UpdateChannelVenueRateInfoNew(int pChannelID, int pVenueID, string pVenueName, string pRateName, int pRateID, string pCompRateName, string pDefaultCompRateName, int pDefaultCompRateID, string pRateDescription, bool pRateIsPackage, string pCurrencySymbol);

        [OperationContract(Action = "http://tempuri.org/UpdateChannelVenueRateInfoOwnWebsite")]
        bool UpdateChannelVenueRateInfoOwnWebsite(byte[] pData, int pChannelID, int pVenueID, string pRateDescription, string pRateDescription2, string pRateDescription3, string pRateDescription4, bool pRateIsPackage, bool pRateIsPackage2, bool pRateIsPackage3, bool pRateIsPackage4);
    }

    /// <summary>
    /// Single instance means the host serves the very object the fixture exposes, so tests can set
    /// and read its fields directly. Turning off UseSynchronizationContext keeps calls off the UI
    /// thread, which is blocked while a form waits for the reply and would otherwise deadlock.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class WelroVexServer : IWelroVexServer, IWelroVexCrs
    {
        /// <summary>
        /// Returned as is by GetActiveVenue; tests replace it before showing a form.
        /// </summary>
        public SdlVenueInfo Venue;
        /// <summary>
        /// Returned by LoadAllVenues; the venue cache reads the active venue's settings from this
        /// list.
        /// </summary>
        public List<SdlVenueInfo> Venues = new List<SdlVenueInfo>();
        public SdlVenueInfo SavedVenue;
        public List<SdlVenueInfo.CheckInAppFieldsData> Fields = new List<SdlVenueInfo.CheckInAppFieldsData>();
        public List<SdlVenueInfo.CheckInAppFieldsData> SavedFields;
        public Structs.Survey Survey;
        public string ProcedureName;
        public string Sql;
        public List<Structs.DBParam> SqlParameters;
        public DataTable Surveys;
        public List<Structs.DBParam> ProcedureParameters;
        /// <summary>
        /// The value placed in the single row of the table each stored procedure call returns.
        /// </summary>
        public string ProcedureResult = "Success";
        /// <summary>
        /// Descriptions passed to AddActivity, in call order; the test class constructor clears it
        /// before each test.
        /// </summary>
        public readonly List<string> Activities = new List<string>();
        /// <summary>
        /// Binary-serialized and returned through the ref parameter of GetVenueChannelRateRules.
        /// </summary>
        public LANREVO.RateRule.Rule[] RateRules;

        public List<WebRoomType.RoomTypeFacility> GetAllRoomTypeFacilities() { return new List<WebRoomType.RoomTypeFacility>(); }

        /// <summary>
        /// Binary-serialized and returned by DownloadVenueChannels as the venue's channel list.
        /// </summary>
        public LANREVO.VenueChannelInfo[] Channels;
        public List<WebRoomType> WebRoomTypes = new List<WebRoomType>();
        public WebRoomType UploadedRoomType;
        /// <summary>
        /// Ordered log of deletes, rate uploads and channel updates as readable lines, which tests
        /// compare as a whole list.
        /// </summary>
        public readonly List<string> Uploads = new List<string>();
        /// <summary>
        /// The rate ID whose upload is reported as failed; tests that set it put it back to 0
        /// afterwards.
        /// </summary>
        public int FailingRateID;
        public LANREVO.SdlVenueChannel OwnWebsiteChannel;

        public List<WebRoomType> GetWebRoomTypes(int pVenueID) { return WebRoomTypes; }

        public bool UploadRoomTypeInfo(out string pMessage, WebRoomType pWebRoomType, Structs.RoomTypeImageStruct pImages)
        {
            pMessage = "";
            // Keeps the room type as received so tests can read what the form uploaded.
            UploadedRoomType = pWebRoomType;
            return true;
        }

        public bool UploadRateInfo(int pRateNameID, int pChannelID, bool pOwnWebsiteChannel, int pActiveUserID)
        {
            // For example, rate 21 sent for channel 5 as the own website is logged as "rate 21
            // channel 5 own website".
            Uploads.Add("rate " + pRateNameID + " channel " + pChannelID + (pOwnWebsiteChannel ? " own website" : ""));
            // False for the configured failing rate ID and true for any other.
            return pRateNameID != FailingRateID;
        }

        public bool DownloadVenueChannels(int pVenueID, ref byte[] pData)
        {
            MemoryStream stream = new MemoryStream();
            // BinaryFormatter bytes go back through the ref parameter, the same form the
            // own-website update sends them in.
            new BinaryFormatter().Serialize(stream, Channels);
            pData = stream.ToArray();
            return true;
        }

        /// <summary>
        /// The product download is reported as not done and the data is left untouched.
        /// </summary>
        public bool DownloadVenueProducts(int pVenueID, ref byte[] pData) { return false; }

        public bool DeleteVenueRates(int pVenueID)
        {
            Uploads.Add("delete");
            return true;
        }

        public bool UpdateChannelVenueRateInfoNew(int pChannelID, int pVenueID, string pVenueName, string pRateName, int pRateID, string pCompRateName, string pDefaultCompRateName, int pDefaultCompRateID, string pRateDescription, bool pRateIsPackage, string pCurrencySymbol)
        {
            // Logs the channel, rate name and currency symbol, for example "channel 11 Rack R".
            Uploads.Add("channel " + pChannelID + " " + pRateName + " " + pCurrencySymbol);
            return true;
        }

        public bool UpdateChannelVenueRateInfoOwnWebsite(byte[] pData, int pChannelID, int pVenueID, string pRateDescription, string pRateDescription2, string pRateDescription3, string pRateDescription4, bool pRateIsPackage, bool pRateIsPackage2, bool pRateIsPackage3, bool pRateIsPackage4)
        {
            // The own-website channel arrives as BinaryFormatter bytes and is read back so tests
            // can check its rate IDs and texts.
            OwnWebsiteChannel = (LANREVO.SdlVenueChannel)new BinaryFormatter().Deserialize(new MemoryStream(pData));
            Uploads.Add("own website " + pChannelID);
            return true;
        }

        public bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, int pCompanyRateID, ref byte[] pData)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, RateRules);
            pData = stream.ToArray();
            return true;
        }

        public SdlVenueInfo GetActiveVenue() { return Venue; }
        public List<SdlVenueInfo> LoadAllVenues() { return Venues; }
        public bool MayExecuteApp(int pAppEnumID) { return false; }
        public bool ShareContactDataBase() { return false; }

        public bool SaveVenueInfo(ref SdlVenueInfo pVenueInfo)
        {
            // Stores the venue exactly as received so tests can check what the form saved.
            SavedVenue = pVenueInfo;
            return true;
        }

        public List<SdlVenueInfo.CheckInAppFieldsData> GetCheckInAppFieldsData() { return Fields; }
        public void SaveCheckInAppFieldsData(List<SdlVenueInfo.CheckInAppFieldsData> pFieldsData) { SavedFields = pFieldsData; }
        public Structs.Survey GetSurvey(string pBDCReviewID) { return Survey; }

        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            Sql = pSQLstr;
            SqlParameters = pParameters;
            DataSet set = new DataSet();
            // Surveys must be set first. A copy is added because a DataTable can belong to one
            // DataSet at a time, and adding the same table on a second call would throw.
            set.Tables.Add(Surveys.Copy());
            return set;
        }

        public DataSet GetDataSetStoredProcedure2(string pName, List<Structs.DBParam> pParameters)
        {
            ProcedureName = pName;
            ProcedureParameters = pParameters;
            // One column and one row holding ProcedureResult, which is what the caller reads as
            // the procedure's outcome.
            DataTable table = new DataTable("Result");
            table.Columns.Add("ReturnValue", typeof(string));
            table.Rows.Add(ProcedureResult);
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        public void AddActivity(string pDescription, Enums.ActivityCategory pCategory, int pTag, int pUserID)
        {
            Activities.Add(pDescription);
        }
    }

    /// <summary>
    /// Opens the host on construction and closes it on dispose; xUnit creates one per test class
    /// that asks for it and shares it across that class's tests.
    /// </summary>
    public class WelroVexServerFixture : IDisposable
    {
        public readonly WelroVexServer Server = new WelroVexServer();
        public readonly string Address;
        public readonly string CrsAddress;
        public readonly SelreDorClient Client;
        private readonly ServiceHost mHost;

        public WelroVexServerFixture()
        {
            // Port 0 lets the system pick a free port, which is read back and then released so the
            // service host can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Address = root + "SelreDor";
            CrsAddress = root + "CRS";

            // The server object itself is handed to the host, which requires the single-instance
            // behavior declared on its class.
            mHost = new ServiceHost(Server, new Uri(root));
            // Both contracts share the root address: the data service under SelreDor and the CRS
            // under CRS, matching Address and CrsAddress.
            mHost.AddServiceEndpoint(typeof(IWelroVexServer), new BasicHttpBinding(), "SelreDor");
            mHost.AddServiceEndpoint(typeof(IWelroVexCrs), new BasicHttpBinding(), "CRS");
            mHost.Open();
            // A fresh connection for each call: Mono's listener can leave a kept-alive one hanging.
            System.ServiceModel.Channels.CustomBinding binding = new System.ServiceModel.Channels.CustomBinding(
                new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8),
                new System.ServiceModel.Channels.HttpTransportBindingElement { KeepAliveEnabled = false });
            // Plain SOAP 1.1 text over HTTP, as the basic binding sends, but with keep-alive
            // turned off; test classes point SdlDB.DBServer at this client.
            Client = new SelreDorClient(binding, new EndpointAddress(Address));
        }

        public void Dispose()
        {
            // Abort does not throw on a faulted channel, whereas Close could, and it runs before
            // the host is closed.
            Client.Abort();
            mHost.Close();
        }
    }

    public class WelroVexTests : IClassFixture<WelroVexServerFixture>
    {
        private readonly WelroVexServer mServer;
        private readonly string mAddress;
        private readonly string mCrsAddress;

        public WelroVexTests(WelroVexServerFixture pFixture)
        {
            mServer = pFixture.Server;
            mAddress = pFixture.Address;
            mCrsAddress = pFixture.CrsAddress;
            // Activities is cleared here because the server outlives each test; other fields are
            // set by the tests that read them.
            mServer.Activities.Clear();
            SdlDB.DBServer = pFixture.Client;
            // Database mode is on by default; tests of forms that should keep their designer
            // values turn it off.
            SdlDB.Active = true;
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            // Searches nested controls by name, and Single throws when none or several match, so a
            // renamed control fails the test at once.
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        private static object call(object pTarget, string pMethod, params object[] pArgs)
        {
            // A missing method gives null and then a NullReferenceException, and an overloaded
            // name throws AmbiguousMatchException; exceptions from the method itself arrive
            // wrapped in TargetInvocationException.
            return pTarget.GetType().GetMethod(pMethod, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pTarget, pArgs);
        }

        private static T field<T>(object pTarget, string pField)
        {
            // Reads a private instance field; a missing name gives null from GetField and then a
            // NullReferenceException.
            return (T)pTarget.GetType().GetField(pField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pTarget);
        }

        /// <summary>
        /// Runs pAction while any message box it opens is answered with pAnswer; returns how many
        /// were answered.
        /// </summary>
        private static int answerMessageBoxes(DialogResult pAnswer, Action pAction)
        {
            int count = 0;
            // The 50 ms timer ticks on this thread while a message box's own modal loop runs, so
            // it can answer a box opened inside pAction.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Boxes are recognised by modality and the type name MessageBoxForm this runtime
                // uses for them. ToList takes a snapshot, because setting DialogResult closes the
                // box and changes OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToList())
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
                // Stopped in finally, so a failing action leaves no timer answering boxes in later
                // tests.
                timer.Stop();
                timer.Dispose();
            }
            return count;
        }

        /// <summary>A venue as the server keeps one: its skin is always set.</summary>
        private static SdlVenueInfo venue()
        {
            return new SdlVenueInfo { SkinType = Enums.SkinTypes.Skin1 };
        }

        private static SdlVenueInfo.CheckInAppFieldsData checkInField(int pID, string pDescription, int pOrder, bool pVisible, bool pEnforced)
        {
            return new SdlVenueInfo.CheckInAppFieldsData { CheckInFieldID = pID, Description = pDescription, DisplayOrder = pOrder, Visible = pVisible, Enforced = pEnforced };
        }

        [Fact]
        public void CheckInAppSetup_ShowsTheFieldsInDisplayOrderAndSavesTheTicks()
        {
            mServer.Venue = venue();
            mServer.Venue.IndemnityText = "Indemnity";
            // Listed out of display order; the grid is expected to show them by DisplayOrder:
            // Surname 1, Passport 2, Email 3.
            mServer.Fields = new List<SdlVenueInfo.CheckInAppFieldsData>
            {
                checkInField(7, "Email", 3, true, true),
                checkInField(3, "Surname", 1, false, false),
                checkInField(5, "Passport", 2, false, false)
            };
            mServer.Venues = new List<SdlVenueInfo>();

            CheckInAppSetup form = new CheckInAppSetup();
            form.Show();
            DataGridView grid = find<DataGridView>(form, "guestRegFormDataGridView");

            // Column 2 holds the field description, so this checks the row order.
            Assert.Equal(new[] { "Surname", "Passport", "Email" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value.ToString()));
            // Field 3 is always shown and enforced, whatever the server holds.
            Assert.Equal(true, grid.Rows[0].Cells[0].Value);
            // Field 3's Enforced cell cannot be edited, even though the server holds it as not
            // enforced.
            Assert.True(grid.Rows[0].Cells[1].ReadOnly);
            Assert.Equal(false, grid.Rows[1].Cells[0].Value);
            Assert.Equal(true, grid.Rows[2].Cells[1].Value);
            Assert.Equal("Indemnity", find<RichTextBox>(form, "IndemnityRichTextBox").Text);

            // Ticks Passport as shown. Its Enforced value stays false, as the saved values below
            // show.
            grid.Rows[1].Cells[0].Value = true;
            find<CheckBox>(form, "checkBoxIgnoreDates").Checked = true;
            find<Button>(form, "OKButton").PerformClick();

            Assert.True(mServer.SavedVenue.IgnoreDatesOnCheckInAppSearch);
            // Saved in field ID order 3, 5, 7, which here is also their display order.
            Assert.Equal(new[] { 3, 5, 7 }, mServer.SavedFields.Select(f => f.CheckInFieldID));
            Assert.Equal(new[] { true, true, true }, mServer.SavedFields.Select(f => f.Visible));
            Assert.Equal(new[] { true, false, true }, mServer.SavedFields.Select(f => f.Enforced));
            // OK saves and hides the form.
            Assert.False(form.Visible);
        }

        [Fact]
        public void CheckInAppSetup_UnTickAllKeepsField3ShownAndEnforced()
        {
            mServer.Venue = venue();
            mServer.Fields = new List<SdlVenueInfo.CheckInAppFieldsData>
            {
                checkInField(7, "Email", 3, true, true),
                checkInField(3, "Surname", 1, true, true),
                checkInField(5, "Passport", 2, true, true)
            };
            mServer.Venues = new List<SdlVenueInfo>();

            CheckInAppSetup form = new CheckInAppSetup();
            form.Show();
            // Untick all is expected to clear both columns for fields 5 and 7 and leave field 3
            // ticked in both.
            find<Button>(form, "unTickAllGuestRegistrationFormButton").PerformClick();
            find<Button>(form, "OKButton").PerformClick();

            Assert.Equal(new[] { 3, 5, 7 }, mServer.SavedFields.Select(f => f.CheckInFieldID));
            Assert.Equal(new[] { true, false, false }, mServer.SavedFields.Select(f => f.Visible));
            Assert.Equal(new[] { true, false, false }, mServer.SavedFields.Select(f => f.Enforced));
        }

        [Fact]
        public void DorveDex_ShowsTheReviewAndLocksAReplyAlreadySent()
        {
            // An answered review: it has both a reply and a reply date, and a whole review score
            // beside a fractional cleanliness score.
            mServer.Survey = new Structs.Survey
            {
                Source = "Booking.com", Reviewer = "A Guest", ReviewerIsGenius = true, CompletedDate = new DateTime(2024, 3, 5),
                ReviewHeader = "Lovely", Positive = "Clean rooms", ReviewScore = 7, CleanScore = 8.5f,
                Reply = "Thank you", DateReplied = new DateTime(2024, 3, 6)
            };

            DorveDex form = new DorveDex("R1");
            form.Show();

            Assert.Equal("A Guest", find<RichTextBox>(form, "richTextBoxReviewer").Text);
            Assert.Equal("Yes", find<RichTextBox>(form, "richTBRevrIsGenius").Text);
            // The completion date is shown as day/month/year.
            Assert.Equal("05/03/2024", find<RichTextBox>(form, "richTextBoxReceived").Text);
            // A whole score of 7 is shown with one decimal place.
            Assert.Equal("7.0", find<RichTextBox>(form, "richTextBoxReview").Text);
            // The expected text is formatted the same way the form is expected to format it, so
            // the decimal separator follows the current culture.
            Assert.Equal(8.5f.ToString("0.0"), find<RichTextBox>(form, "richTextBoxClean").Text);
            Assert.Equal("Thank you", find<RichTextBox>(form, "richTextBoxReply").Text);
            // A reply that has already been sent is shown read-only.
            Assert.True(find<RichTextBox>(form, "richTextBoxReply").ReadOnly);
            form.Close();
        }

        [Fact]
        public void DorveDex_OpensAnUnansweredReviewForAReply()
        {
            // No reply and no reply date, so the review is treated as unanswered.
            mServer.Survey = new Structs.Survey { Source = "Booking.com", Negative = "Noisy" };

            DorveDex form = new DorveDex("R2");
            form.Show();
            RichTextBox reply = find<RichTextBox>(form, "richTextBoxReply");
            Button send = find<Button>(form, "buttonReply");

            Assert.False(reply.ReadOnly);
            Assert.Equal("Enter reply here...", reply.Text);
            // Send stays disabled while the box still holds its prompt, and enables once real text
            // replaces it.
            Assert.False(send.Enabled);
            reply.Text = "Sorry about the noise";
            Assert.True(send.Enabled);
            form.Close();
        }

        [Fact]
        public void SurveysButton_ListsTheSurveysOfAllContacts()
        {
            mServer.Surveys = new DataTable("Surveys");
            // Columns in the order the form's query selects them; CompletedDate is a DateTime and
            // every other column is a string.
            foreach (string column in new[] { "Guest", "CompletedDate", "ReservationID", "Venue", "Result1", "Result2", "Result3", "Link", "BDCReviewID", "Source", "Reply", "Positive", "Negative" })
                mServer.Surveys.Columns.Add(column, column == "CompletedDate" ? typeof(DateTime) : typeof(string));
            // The guest name has a trailing space that the list is expected to trim.
            mServer.Surveys.Rows.Add("A Guest ", new DateTime(2024, 3, 5), "12", "", "4", "2", "5", "", "R1", "Booking.com", "", "Noisy", "Bed");

            using (Form main = new Form())
            {
                // The ribbon control carries the SurveysButton; hosting it in a bare form lets its
                // click run without the main window.
                main.Controls.Add(new ShUISkins.CustomRibbonControl { Dock = DockStyle.Top });
                main.Show();
                find<Button>(main, "SurveysButton").PerformClick();
            }
            // The surveys view is looked up after the host form is disposed, as the one open form
            // that holds a FennolioSurveys control.
            Form form = Application.OpenForms.Cast<Form>().Single(f => f.Controls.OfType<FennolioSurveys>().Any());
            ListView list = find<ListView>(form, "SurveysListView");

            // EndsWith checks the tail of the query, from Result1 through the ORDER BY.
            Assert.EndsWith(",Result1,Result2,Result3,Link,BDCReviewID,Source,Reply,Positive,Negative FROM SdSurveys ORDER BY CompletedDate", mServer.Sql);
            Assert.Empty(mServer.SqlParameters);
            Assert.Equal("A Guest", list.Items[0].Text);
            // Each item's Tag carries the review ID from the BDCReviewID column.
            Assert.Equal("R1", list.Items[0].Tag);
            form.Close();
        }

        [Fact]
        public void ForeignExchange_RejectsARowWithoutSymbolOrWithARateOfZero()
        {
            // Turned off so the form is created without loading from the database; the grid
            // columns are then built by calling its private method.
            SdlDB.Active = false;
            SuhForeignExchange form = new SuhForeignExchange();
            call(form, "createCurrenciesGridColumns");
            DataTable currencies = field<DataTable>(form, "mCurrenciesDataTable");

            // Columns are ID, name, symbol and exchange rate; a complete row passes the checks.
            currencies.Rows.Add(1, "US Dollar", "$", 0.072m);
            Assert.True((bool)call(form, "doAllChecks"));

            // A row with an empty symbol fails.
            currencies.Rows.Add(DBNull.Value, "Euro", "", 0.05m);
            Assert.False((bool)call(form, "doAllChecks"));

            currencies.Rows[1][2] = "€";
            // A symbol with a rate of 0 still fails.
            currencies.Rows[1][3] = 0m;
            Assert.False((bool)call(form, "doAllChecks"));
            form.Close();
        }

        [Fact]
        public void ForeignExchange_MarksARowThatRepeatsTheAlternativeCurrency()
        {
            SdlVenueInfo active = venue();
            active.VenueID = 1;
            // The active venue names Dollar as its alternative currency, which the duplicate check
            // compares names against.
            active.ActivateForeignCurrency = true;
            active.AlternativeCurrencyName = "Dollar";
            active.CRSAddress = mAddress;
            mServer.Venues = new List<SdlVenueInfo> { active };
            // Clears the cached venue so it is read again from Venues with these settings.
            SdlCache.ResetVenue();
            SdlCache.Currencies = new List<SdhCurrency>
            {
                new SdhCurrency { CurrencyID = 4, Name = "Dollar", Symbol = "$", ExchangeRate = 0.07m },
                new SdhCurrency { CurrencyID = 5, Name = "Pound", Symbol = "£", ExchangeRate = 0.05m }
            };

            try
            {
                SdlDB.Active = false;
                SuhForeignExchange form = new SuhForeignExchange();
                call(form, "createCurrenciesGridColumns");
                call(form, "loadCurrencies");
                DataTable currencies = field<DataTable>(form, "mCurrenciesDataTable");
                // Dollar and Pound differ in both name and symbol, so there is no duplicate yet.
                Assert.True((bool)call(form, "checkDuplicates"));

                currencies.Rows[1][2] = "$";
                // Giving Pound the symbol $ clashes with Dollar; the error is set on the later
                // row, row 1.
                Assert.False((bool)call(form, "checkDuplicates"));
                Assert.Equal("Duplicate Symbol !", currencies.Rows[1].RowError);

                currencies.Rows[1][2] = "£";
                // After restoring Pound's symbol, a third row named Dollar repeats the alternative
                // currency's name. Row 1's earlier error is expected to be cleared and row 2
                // marked instead.
                currencies.Rows.Add(DBNull.Value, "Dollar", "D", 1m);
                Assert.False((bool)call(form, "checkDuplicates"));
                Assert.Equal("", currencies.Rows[1].RowError);
                Assert.Equal("Duplicate Name !", currencies.Rows[2].RowError);
                form.Close();
            }
            finally
            {
                // The venue cache is shared by every test: the alternative currency goes again.
                SdlCache.mActiveVenueAltCurrencyActivated = false;
                SdlCache.Currencies = null;
            }
        }

        [Fact]
        public void UploadedRules_ListsTheActiveRulesOfTheChosenRoomTypeOldestFirst()
        {
            mServer.Venue = venue();
            mServer.Venue.CRSAddress = mCrsAddress;
            SdlCache.ProductTypes = new List<SdhProductType>
            {
                new SdhProductType { ProductTypeID = 10, Name = "Double", IsAccommodation = true, IsActive = true },
                new SdhProductType { ProductTypeID = 11, Name = "Suite", IsAccommodation = true, IsActive = true }
            };
            // Rules 1 and 2 are active for room type 10. Rule 3 is inactive and rule 4 belongs to
            // type 11, so the list is expected to leave both out.
            mServer.RateRules = new[]
            {
                new LANREVO.RateRule.Rule { RateRuleID = 1, ProductTypeID = 10, RuleType = 2, RuleValue = 5, OffsetType = "D", IsActive = true, DateCreated = new DateTime(2024, 2, 1), FromDate = new DateTime(2024, 3, 1), ToDate = new DateTime(2024, 3, 9) },
                new LANREVO.RateRule.Rule { RateRuleID = 2, ProductTypeID = 10, RuleType = 3, RuleValue = 1, IsActive = true, DateCreated = new DateTime(2024, 1, 1), FromDate = new DateTime(2024, 4, 1), ToDate = new DateTime(2024, 4, 2) },
                new LANREVO.RateRule.Rule { RateRuleID = 3, ProductTypeID = 10, RuleType = 0, RuleValue = 1, IsActive = false, DateCreated = new DateTime(2024, 1, 5) },
                new LANREVO.RateRule.Rule { RateRuleID = 4, ProductTypeID = 11, RuleType = 0, RuleValue = 0, IsActive = true, DateCreated = new DateTime(2024, 1, 5) }
            };

            try
            {
                SuhUploadedRules form = new SuhUploadedRules(7, 1, 20, 21, "Double", false);
                form.Show();
                ListView rules = find<ListView>(form, "rateRuleListView");

                // Rule 2 comes first: it was created on 1 January, before rule 1 on 1 February.
                Assert.Equal(new object[] { 2, 1 }, rules.Items.Cast<ListViewItem>().Select(i => i.Tag));
                Assert.Equal("Closed On Arrival", rules.Items[0].Text);
                Assert.Equal("Yes", rules.Items[0].SubItems[1].Text);
                Assert.Equal("Max LOS", rules.Items[1].Text);
                // Rule 1's value of 5 with offset type D is expected to read as days.
                Assert.Equal("5 Days", rules.Items[1].SubItems[1].Text);
                form.Close();
            }
            finally
            {
                // ProductTypes is a static cache shared by every test, so it is cleared here.
                SdlCache.ProductTypes = null;
            }
        }

        [Fact]
        public void InternetRoomSetup_RefusesASubRoomNumberSharedByTwoRoomTypes()
        {
            // Sub-room 1 is a bedroom for type 10 and also a bedroom for type 11. Within type 10,
            // both beds share sub-room 1 as different sub-room types.
            WebRoomType roomType = new WebRoomType
            {
                ProductTypeID = 10, BookingComRoomTypeID = 1, FloorSize = 30,
                BedSetups = new List<WebRoomType.RoomTypeBedSetup>
                {
                    new WebRoomType.RoomTypeBedSetup { ProductTypeID = 10, Description = "Double", Pax = 2, Quantity = 1, SubRoomNo = "1", SubRoomType = "Bedroom", PrivateBathroom = true },
                    new WebRoomType.RoomTypeBedSetup { ProductTypeID = 10, Description = "Sofa Bed", Pax = 2, Quantity = 1, SubRoomNo = "1", SubRoomType = "Living room" },
                    new WebRoomType.RoomTypeBedSetup { ProductTypeID = 11, Description = "Single", Pax = 1, Quantity = 1, SubRoomNo = "1", SubRoomType = "Bedroom" }
                }
            };

            InternetRoomSetupForm form = new InternetRoomSetupForm(roomType);
            form.Show();
            DataGridView beds = find<DataGridView>(form, "dataGridViewSetupBeds");
            // Only the two bed setups of room type 10, the form's room type, are expected in the
            // grid.
            Assert.Equal(2, beds.Rows.Count);

            // The shared sub-room number is expected to raise one message box and leave the dialog
            // result not OK.
            Assert.Equal(1, answerMessageBoxes(DialogResult.OK, () => find<Button>(form, "buttonSave").PerformClick()));
            Assert.NotEqual(DialogResult.OK, form.DialogResult);

            // Moving the sofa bed to sub-room 2 as a bathroom removes the clash, so the save goes
            // through without a message.
            beds.Rows[1].Cells[3].Value = "2";
            beds.Rows[1].Cells[4].Value = "Bathroom";
            Assert.Equal(0, answerMessageBoxes(DialogResult.OK, () => find<Button>(form, "buttonSave").PerformClick()));
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // After the change, the bathroom row is expected to come back with Pax 0 and an empty
            // description.
            Assert.Equal(new[] { 2, 0 }, form.RoomTypeSetup.Select(b => b.Pax));
            Assert.Equal(new[] { "Double", "" }, form.RoomTypeSetup.Select(b => b.Description));
            // The floor size is carried through unchanged from the room type, 30.
            Assert.Equal(30d, form.FloorSize);
        }

        private static LANREVO.VenueChannelInfo channel(int pChannelID, string pName, bool pOwnWebsite, LANREVO.SdlVenueChannel pVenueChannel)
        {
            // Pairs a channel with its venue settings in the shape DownloadVenueChannels sends
            // back.
            return new LANREVO.VenueChannelInfo { mChannel = new LANREVO.SdlChannel { ChannelID = pChannelID, Name = pName, OwnWebsiteChannel = pOwnWebsite }, mVenueChannel = pVenueChannel };
        }

        [Fact]
        public void InternetForm_UploadsEachChannelsRatesOnceAndTheOwnWebsiteRates()
        {
            mServer.Venue = venue();
            mServer.Venue.CRSActive = true;
            mServer.Venue.CRSAddress = mCrsAddress;
            mServer.Uploads.Clear();
            // Two plain channels and an own-website channel, all on rate 20. The website also uses
            // rate 22 in two slots and company rate 21 in all four.
            mServer.Channels = new[]
            {
                channel(11, "Agent", false, new LANREVO.SdlVenueChannel { RateNameID = 20, CurrencySymbol = "R" }),
                channel(12, "Travel", false, new LANREVO.SdlVenueChannel { RateNameID = 20, CurrencySymbol = "R" }),
                channel(5, "Website", true, new LANREVO.SdlVenueChannel { RateNameID = 20, RateNameID2 = 22, RateNameID3 = 22, RateNameID4 = 20, CompanyRateNameID = 21, CompanyRateNameID2 = 21, CompanyRateNameID3 = 21, CompanyRateNameID4 = 21, IncludedPriceText2 = "Breakfast", CurrencySymbol = "R" })
            };
            SdlCache.RateNames = new List<SdhRateName>
            {
                new SdhRateName { RateNameID = 20, Name = "Rack", Description = "Rack rate" },
                new SdhRateName { RateNameID = 21, Name = "Corporate", Description = "Company rate" },
                new SdhRateName { RateNameID = 22, Name = "Weekend", Description = "Weekend rate" }
            };
            try
            {
                SuhInternetForm form = new SuhInternetForm();
                form.Show();
                // Row 1 is the Travel channel, 12; its rate is changed to 22 before uploading.
                find<DataGridView>(form, "dataGridViewSetupChannels").Rows[1].Cells["SelectRate"].Value = 22;

                Assert.Equal(1, answerMessageBoxes(DialogResult.OK, () => find<Button>(form, "buttonRate").PerformClick()));

                // The venue's rates are deleted first. Each rate ID is then uploaded once, by the
                // first channel that needs it: 20 with channel 11 and 22 with channel 12. The
                // website's rates 20 and 22 are already uploaded, so only company rate 21 goes
                // with channel 5. Each plain channel's update follows its rate upload, and the
                // own-website channel is sent last.
                Assert.Equal(new[]
                {
                    "delete", "rate 20 channel 11", "channel 11 Rack R", "rate 22 channel 12", "channel 12 Weekend R",
                    "rate 21 channel 5 own website", "own website 5"
                }, mServer.Uploads);
                // The own-website channel goes out with all four rate slots as configured, with
                // company rate 21 resolved to its name.
                Assert.Equal(new[] { 20, 22, 22, 20 }, new[] { mServer.OwnWebsiteChannel.RateNameID, mServer.OwnWebsiteChannel.RateNameID2, mServer.OwnWebsiteChannel.RateNameID3, mServer.OwnWebsiteChannel.RateNameID4 });
                Assert.Equal("Corporate", mServer.OwnWebsiteChannel.CompanyRateName);
                Assert.Equal("Breakfast", mServer.OwnWebsiteChannel.IncludedPriceText2);
                // A single activity is logged for the whole upload.
                Assert.Single(mServer.Activities);
                form.Close();
            }
            finally
            {
                SdlCache.RateNames = null;
            }
        }

        /// <summary>A company rate the service refuses fails the upload: the channel is not sent and no success is logged.</summary>
        [Fact]
        public void InternetForm_StopsAtACompanyRateThatFailsToUpload()
        {
            mServer.Venue = venue();
            mServer.Venue.CRSActive = true;
            mServer.Venue.CRSAddress = mCrsAddress;
            mServer.Uploads.Clear();
            mServer.FailingRateID = 21;
            // One own-website channel whose company rate 21 is the failing one.
            mServer.Channels = new[] { channel(5, "Website", true, new LANREVO.SdlVenueChannel { RateNameID = 20, RateNameID2 = 20, RateNameID3 = 20, RateNameID4 = 20, CompanyRateNameID = 21, CompanyRateNameID2 = 21, CompanyRateNameID3 = 21, CompanyRateNameID4 = 21, CurrencySymbol = "R" }) };
            SdlCache.RateNames = new List<SdhRateName> { new SdhRateName { RateNameID = 20, Name = "Rack" }, new SdhRateName { RateNameID = 21, Name = "Corporate" } };
            try
            {
                SuhInternetForm form = new SuhInternetForm();
                form.Show();

                Assert.Equal(1, answerMessageBoxes(DialogResult.OK, () => find<Button>(form, "buttonRate").PerformClick()));

                // Rate 20 uploads and rate 21 fails; nothing more is sent, not even the
                // own-website channel.
                Assert.Equal(new[] { "delete", "rate 20 channel 5 own website", "rate 21 channel 5 own website" }, mServer.Uploads);
                Assert.Empty(mServer.Activities);
                form.Close();
            }
            finally
            {
                // Reset, because the shared server would otherwise fail rate 21 in later tests.
                mServer.FailingRateID = 0;
                SdlCache.RateNames = null;
            }
        }

        [Fact]
        public void InternetForm_UploadsARoomTypesWebSetup()
        {
            mServer.Venue = venue();
            mServer.Venue.CRSAddress = mCrsAddress;
            // An empty channel list, so the form loads without any channels.
            mServer.Channels = new LANREVO.VenueChannelInfo[0];
            mServer.WebRoomTypes = new List<WebRoomType>
            {
                new WebRoomType { ProductTypeID = 10, ProductTypeName = "Double", ProductTypeDescription = "Sea view", BookingComRoomTypeID = 1, FloorSize = 30, BedSetups = new List<WebRoomType.RoomTypeBedSetup>() }
            };
            SdlCache.RateNames = new List<SdhRateName>();
            try
            {
                SuhInternetForm form = new SuhInternetForm();
                form.Show();
                // The second tab holds the room type list; the first room type is selected for
                // setup.
                find<TabControl>(form, "tabControlInternet").SelectedIndex = 1;
                find<ListView>(form, "listViewRoomTypes").Items[0].Selected = true;

                // The setup dialog opened by the click is filled and saved from this timer while
                // the click waits on it.
                Timer timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    InternetRoomSetupForm setup = Application.OpenForms.OfType<InternetRoomSetupForm>().FirstOrDefault();
                    if (setup == null) return;
                    timer.Stop();
                    find<TextBox>(setup, "textBoxSize").Text = "42";
                    find<RichTextBox>(setup, "richTextBoxChildrenPolicy").Text = "Under 12 free";
                    find<Button>(setup, "buttonSave").PerformClick();
                };
                timer.Start();
                find<Button>(form, "buttonRoomType").PerformClick();
                timer.Dispose();

                Assert.Equal(10, mServer.UploadedRoomType.ProductTypeID);
                // The 42 typed into the size box replaces the 30 the server held.
                Assert.Equal(42d, mServer.UploadedRoomType.FloorSize);
                Assert.Equal("Under 12 free", mServer.UploadedRoomType.ChildPolicy);
                // Fields not edited in the dialog, such as the description, are uploaded as the
                // server sent them.
                Assert.Equal("Sea view", mServer.UploadedRoomType.ProductTypeDescription);
                form.Close();
            }
            finally
            {
                SdlCache.RateNames = null;
            }
        }

        [Fact]
        public void UpdateVat_SendsTheOldAndNewPercentagesToChangeVat()
        {
            SuhUpdateVat form = new SuhUpdateVat();
            form.Show();
            // The form's preset date and percentages are checked before editing.
            Assert.Equal(new DateTime(2018, 4, 1), find<DateTimePicker>(form, "datePickerEffectiveDate").Value);
            Assert.Equal("14", find<TextBox>(form, "textBoxOldTaxPercentage").Text);
            Assert.Equal("15", find<TextBox>(form, "textBoxNewTaxPercentage").Text);
            Assert.Equal("8.4", find<TextBox>(form, "textBoxOldLongTaxPercentage").Text);
            Assert.Equal("9", find<TextBox>(form, "textBoxNewLongTaxPercentage").Text);
            // The emptied new long-term percentage is expected to be sent as 0.
            find<TextBox>(form, "textBoxNewLongTaxPercentage").Text = "";

            int answered = answerMessageBoxes(DialogResult.OK, () => find<Button>(form, "buttonUpdateTaxPercentages").PerformClick());

            // Two message boxes are expected during the update, both answered OK.
            Assert.Equal(2, answered);
            Assert.Equal("ChangeVat", mServer.ProcedureName);
            Dictionary<string, object> values = mServer.ProcedureParameters.ToDictionary(p => p.Name, p => p.Value);
            Assert.Equal(new DateTime(2018, 4, 1), values["@Date"]);
            // The percentage texts reach the procedure as doubles, for example "14" as 14d.
            Assert.Equal(14d, values["@OldTaxPerc"]);
            Assert.Equal(15d, values["@TaxPerc"]);
            Assert.Equal(8.4d, values["@OldLongTaxPerc"]);
            Assert.Equal(0d, values["@LongTaxPerc"]);
            // The update logs one activity.
            Assert.Single(mServer.Activities);
            form.Close();
        }

        /// <summary>A lone point passes the box's validator but is no number: the user is told and nothing is changed.</summary>
        [Fact]
        public void UpdateVat_RefusesALonePoint()
        {
            // Cleared first because the shared server keeps the name from earlier tests; still
            // null afterwards shows no procedure was called.
            mServer.ProcedureName = null;
            SuhUpdateVat form = new SuhUpdateVat();
            form.Show();
            find<TextBox>(form, "textBoxNewTaxPercentage").Text = ".";

            // One message box tells the user the value is not a number.
            Assert.Equal(1, answerMessageBoxes(DialogResult.OK, () => find<Button>(form, "buttonUpdateTaxPercentages").PerformClick()));
            Assert.Null(mServer.ProcedureName);
            form.Close();
        }
    }
}
