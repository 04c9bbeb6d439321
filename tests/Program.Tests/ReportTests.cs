/*
 * Checks the SQL and parameters that report windows send when opened from the report centre, and
 * the renaming of a favourites group. Each test gets its own ReportServer on a free loopback port:
 * the constructor swaps SdlDB.DBServer to a client for it and turns SdlDB.Active off. Dispose puts
 * back the client, the Active flag and the report format captured when the instance was built. A
 * test invokes the centre's private runReport, a timer catches the modal window it opens and runs
 * it, and the recorded queries and the last call's values are then asserted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShMSOffice;
using Xunit;
using ZenviDex;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;

namespace Program.Tests
{
    /// <summary>The SelreDor operations the report windows call, answered on this machine under the client contract's name.</summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface IReportServer
    {
        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<DBParam> pParameters);

        [OperationContract]
        SdlReportFavorites LoadReportFavourites(int pUserID);

        /// <summary>
        /// WCF sends a ref parameter both ways; this implementation only records the id, name and
        /// user and returns the group unchanged.
        /// </summary>
        [OperationContract]
        void RenameReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, string pName, int pUserID);
    }

    /// <summary>Records the queries and their values, and answers each with an empty table.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class ReportServer : IReportServer
    {
        /// <summary>
        /// Queries and Values grow together, one entry per call, so the same index belongs to the
        /// same call.
        /// </summary>
        public readonly List<string> Queries = new List<string>();
        public readonly List<List<DBParam>> Values = new List<List<DBParam>>();
        public string Renamed;

        public DataSet GetDataSet2(string pSQLstr, List<DBParam> pParameters)
        {
            Queries.Add(pSQLstr);
            Values.Add(pParameters);
            // Every call gets a DataSet with one empty table, Report, holding only an int Folio
            // column.
            DataSet set = new DataSet();
            set.Tables.Add(new DataTable("Report"));
            set.Tables[0].Columns.Add("Folio", typeof(int));
            return set;
        }

        /// <summary>One favourites group, 6 "Old".</summary>
        public SdlReportFavorites LoadReportFavourites(int pUserID)
        {
            return new SdlReportFavorites { ReportFavorites = new List<ReportStruct> { new ReportStruct { mReportFavoriteID = 6, mName = "Old" } } };
        }

        public void RenameReportHeader(ref SdlReportFavorites pReportFavorites, int pReportFavoriteID, string pName, int pUserID)
        {
            Renamed = pReportFavoriteID + ":" + pName + ":" + pUserID;
        }
    }

    /// <summary>
    /// Reports the report centre opens that did nothing before: each window, run from the centre,
    /// sends its query for the active venue to the data service; the account-type split of the
    /// invoices; reports that sent another report's query; and renaming a favourites group.
    /// </summary>
    [Collection("ZenviDexCrs")]
    public class ReportTests : IDisposable
    {
        private readonly ReportServer mServer = new ReportServer();
        private readonly ServiceHost mHost;
        /// <summary>
        /// Field initializers run before the constructor swaps these statics, so the values from
        /// before the test are kept for Dispose.
        /// </summary>
        private readonly SelreDorClient mClient = SdlDB.DBServer;
        private readonly bool mActive = SdlDB.Active;
        private readonly ReportFormatTypes mFormat = FennolioExcelApplication1.mReportFormatType;

        public ReportTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();
            mHost = new ServiceHost(mServer, new Uri(address));
            // Both sides raise the received-message limit from the 65,536-byte default to
            // int.MaxValue.
            mHost.AddServiceEndpoint(typeof(IReportServer), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, "");
            mHost.Open();
            SdlDB.DBServer = new SelreDorClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(address));
            // Without a connection the report centre and the windows open without their start-up reads.
            SdlDB.Active = false;
        }

        public void Dispose()
        {
            SdlDB.DBServer.Abort();
            SdlDB.DBServer = mClient;
            SdlDB.Active = mActive;
            FennolioExcelApplication1.mReportFormatType = mFormat;
            mHost.Close();
        }

        private static T field<T>(object pObject, string pName)
        {
            // Reflection does not return private fields declared on base classes, so the named
            // field must be on the object's own type.
            return (T)pObject.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pObject);
        }

        private static void call(object pObject, string pName, params object[] pArgs)
        {
            // An exception thrown by the invoked method arrives wrapped in
            // TargetInvocationException.
            pObject.GetType().GetMethod(pName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pObject, pArgs);
        }

        /// <summary>Runs pAction; each modal window of type T it opens is handed to pSeen and closed.</summary>
        private static int whileModal<T>(Action pAction, Action<T> pSeen) where T : Form
        {
            // The first visible modal form of type T is taken. The timer is stopped while pSeen
            // runs, so if pSeen pumps messages the same form is not handed over again. A form
            // pSeen left open without a DialogResult is closed, and the timer restarts for any
            // later window; fromReportCentre expects exactly one.
            int shown = 0;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal && f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                shown++;
                pSeen(form);
                if (form.Visible && form.DialogResult == DialogResult.None)
                    form.Close();
                timer.Start();
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return shown;
        }

        /// <summary>Opens report pReportID from the report centre (CSV chosen); pRun runs the window it opens.</summary>
        private static void fromReportCentre<T>(int pReportID, Action<T> pRun) where T : Form
        {
            using (SuhReportForm centre = new SuhReportForm(ReportFilter.None))
            {
                field<RadioButton>(centre, "CSVRadioButton").Checked = true;
                // runReport gets a ReportInfo that sets only mReportID; whileModal catches the
                // window it opens.
                int shown = whileModal<T>(() => call(centre, "runReport", new ReportInfo { mReportID = pReportID }), pRun);
                Assert.Equal(1, shown);
            }
        }

        private object value(string pName)
        {
            // Reads from the last call only; Single fails if the name is absent or appears twice.
            return mServer.Values.Last().Single(p => p.Name == pName).Value;
        }

        private void assertRangeAndVenue()
        {
            // The expected range runs from midnight on the first of this month to one second
            // before tomorrow; on the 14th, from the 1st at 00:00:00 to the 14th at 23:59:59.
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), value("@StartDate"));
            Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), value("@EndDate"));
            Assert.Equal(SdlCache.ActiveVenueID, value("@VenueID"));
        }

        [Fact]
        public void ExcelReport_CompaniesPaymentsReceivedSendsTheCompanyPaymentsOfTheVenueByBankDate()
        {
            bool built = false;
            fromReportCentre<SuhExcelForm>(58, f => built = f.RunReport());

            Assert.True(built);
            string sql = Assert.Single(mServer.Queries);
            Assert.Contains("T.VenueID=@VenueID", sql);
            Assert.Contains("T.PaymentTypeID IS NOT NULL AND T.AccountID IS NOT NULL", sql);
            Assert.Contains(") IN (@Company,@TravelAgent) AND T.BankDate >= @StartDate AND T.BankDate <= @EndDate", sql);
            // The two account-type codes are sent as parameters, not written into the SQL.
            Assert.Equal((int)AccountTypeConsts.Company, value("@Company"));
            Assert.Equal((int)AccountTypeConsts.TravelAgent, value("@TravelAgent"));
            assertRangeAndVenue();
        }

        [Fact]
        public void InvoiceReport_TaxReturnSendsOneRowPerActiveInvoiceOfTheVenue()
        {
            bool built = false;
            fromReportCentre<SuhInvoices>(147, f => built = f.RunReport());

            Assert.True(built);
            string sql = Assert.Single(mServer.Queries);
            Assert.StartsWith("SELECT SdInvoices.InvoiceID,SdInvoices.IssueDate,SdInvoices.DateCreated,SdInvoices.ReservationID AS Folio", sql);
            Assert.Contains("WHERE T.VenueID=@VenueID AND SdInvoices.IsCancelled=@IsCancelled AND SdInvoices.DateCreated >= @StartDate", sql);
            Assert.Contains("GROUP BY SdInvoices.InvoiceID", sql);
            // Only invoices not cancelled are asked for.
            Assert.Equal(false, value("@IsCancelled"));
            assertRangeAndVenue();
        }

        [Fact]
        public void ReservationReport_NewlyCreatedSendsTheVenuesReservationsCreatedInTheRange()
        {
            bool built = false;
            fromReportCentre<SuhReservations>(17, f =>
            {
                try
                {
                    built = f.RunReport();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // The sheet is written before it is opened; opening it may fail on a machine
                    // without a viewer.
                    built = true;
                }
            });

            Assert.True(built);
            string sql = Assert.Single(mServer.Queries);
            Assert.Contains("FROM SdReservations R (NOLOCK) WHERE R.VenueID=@VenueID AND R.DateCreated >= @StartDate AND R.DateCreated <= @EndDate ORDER BY R.DateCreated", sql);
            assertRangeAndVenue();
        }

        [Fact]
        public void StockControl_Top20SellingProductsSendsTheTwentyMostSold()
        {
            fromReportCentre<StockControl>(181, f => f.LoadReport());

            string sql = Assert.Single(mServer.Queries);
            Assert.StartsWith("SELECT TOP 20 ", sql);
            Assert.EndsWith("GROUP BY X.StorageAreaID,X.ProductID ORDER BY Quantity DESC", sql);
            Assert.Contains("X.VenueID=@VenueID", sql);
            assertRangeAndVenue();
        }

        [Fact]
        public void InvoiceDepartmental_SplitsCompaniesAndTravelAgentsFromTheOtherAccounts()
        {
            // The same window runs twice with different radio buttons, so two queries are recorded
            // in that order.
            fromReportCentre<SuhInvoices>(52, f =>
            {
                field<RadioButton>(f, "AccountsRadioButton").Checked = true;
                f.RunReport();
                field<RadioButton>(f, "CompaniesRadioButton").Checked = true;
                f.RunReport();
            });

            Assert.Equal(2, mServer.Queries.Count);
            // The first keeps AccountTypeID 5 or 3 and the second leaves both out; \S+ lets any
            // table alias stand before the column.
            Assert.Matches(@"AccountTypeID = 5 OR \S+\.AccountTypeID\s+= 3 \)", mServer.Queries[0]);
            Assert.Matches(@"AccountTypeID <> 5 AND \S+\.AccountTypeID <>\s+3", mServer.Queries[1]);
        }

        [Fact]
        public void Reports_EachSendsTheQueryOfItsOwnQuestion()
        {
            fromReportCentre<SuhInvoices>(118, f =>
            {
                field<RadioButton>(f, "rdoCancelled").Checked = true;
                f.RunReport();
            });
            foreach (int report in new[] { 187, 246, 219, 180, 183 })
                fromReportCentre<StockControl>(report, f => f.LoadReport());
            fromReportCentre<SuhAgeAnalysis>(2, f => f.LoadReport());

            // Queries are recorded in run order: report 118 is sql[0], reports 187, 246 and 219
            // are sql[1] to sql[3], 180 and 183 are sql[4] and sql[5], and the age analysis is
            // sql[6].
            List<string> sql = mServer.Queries;
            Assert.Equal(7, sql.Count);
            // Invoice details by arrival date: the reservation joined once, not inside the arrival subquery.
            Assert.Single(Regex.Matches(sql[0], "SdReservations R "));
            // Income analysis, income by type and income by category; gross profit and highest profit items.
            Assert.Equal(3, sql.Skip(1).Take(3).Distinct().Count());
            Assert.NotEqual(sql[4], sql[5]);
            // Staff ageing: the staff account type's code.
            Assert.Contains("T.AccountID)=@Staff", sql[6]);
            // value reads the last call, which is the age analysis.
            Assert.Equal((int)AccountTypeConsts.Staff, value("@Staff"));
        }

        [Fact]
        public void RenameHeader_AsksOnceAndRenamesTheGroupToWhatIsTyped()
        {
            using (SuhReportForm centre = new SuhReportForm(ReportFilter.None))
            {
                ComboBox users = field<ComboBox>(centre, "UsersComboBox");
                // The user picker holds the form's own user items.
                object user = Activator.CreateInstance(typeof(SuhReportForm).GetNestedType("ComboStruct", BindingFlags.NonPublic));
                // User id 3 is the value RenameReportHeader records after the last colon.
                user.GetType().GetField("mID").SetValue(user, 3);
                users.Items.Add(user);
                // Choosing the user reads the user's favourites groups.
                users.SelectedIndex = 0;
                TreeView groups = field<TreeView>(centre, "CustomTreeView");
                // Only top-level nodes are searched; group 6 is the one LoadReportFavourites
                // returns.
                groups.SelectedNode = groups.Nodes.Cast<TreeNode>().Single(n => n.Text == "Old");

                int typed = 0;
                // The click handler is invoked directly with a null sender.
                int shown = whileModal<FennolioRenameReportHeader>(() => call(centre, "RenameHeaderButton_Click", null, EventArgs.Empty), f =>
                {
                    // The counter shows how often the dialog asked: a second ask would type Name
                    // 2. The spaces around the text are expected to be trimmed, giving 6:Name 1:3.
                    f.Controls.OfType<TextBox>().Single().Text = " Name " + ++typed + " ";
                    f.AcceptButton.PerformClick();
                });

                Assert.Equal(1, shown);
                Assert.Equal("6:Name " + typed + ":3", mServer.Renamed);
            }
        }
    }
}
