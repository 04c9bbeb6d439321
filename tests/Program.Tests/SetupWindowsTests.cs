using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Windows.Forms;
using JalvaVel;
using JalvaVel.LordaliaWCF;
using ShCMS;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The SelreDor operations the client's tables setup, online reservations, day end, month end
    /// and editor windows call, answered on this machine under the client contract's name.
    /// </summary>
    [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
    public interface ISetupWindowsServer
    {
        [OperationContract]
        DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters);

        [OperationContract]
        List<SdlReservationType> LoadAllResTypes();

        [OperationContract]
        List<SdlReservationStatus> LoadAllReservationStatuses();

        [OperationContract]
        bool SaveReservationStatus(ref SdlReservationStatus pResStatus);

        [OperationContract]
        bool SetWebChecked2(int pActiveUserID, List<int> pResIDs);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false)]
    public class SetupWindowsServer : ISetupWindowsServer
    {
        public DataTable Records;
        public readonly List<SdlReservationStatus> SavedStatuses = new List<SdlReservationStatus>();
        public readonly List<string> Calls = new List<string>();

        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters)
        {
            DataSet set = new DataSet();
            set.Tables.Add(Records.Copy());
            return set;
        }

        public List<SdlReservationType> LoadAllResTypes()
        {
            return new List<SdlReservationType>();
        }

        public List<SdlReservationStatus> LoadAllReservationStatuses()
        {
            Calls.Add("LoadAllReservationStatuses");
            return new List<SdlReservationStatus> { new SdlReservationStatus { ReservationStatusID = 7, Code = "PR", Description = "Provisional", IsActive = true } };
        }

        public bool SaveReservationStatus(ref SdlReservationStatus pResStatus)
        {
            SavedStatuses.Add(pResStatus);
            return true;
        }

        public bool SetWebChecked2(int pActiveUserID, List<int> pResIDs)
        {
            Calls.Add("SetWebChecked2 " + pActiveUserID + ": " + string.Join(",", pResIDs));
            return true;
        }
    }

    public class SetupWindowsTests : IDisposable
    {
        private readonly SetupWindowsServer mServer = new SetupWindowsServer();
        private readonly ServiceHost mHost;

        public SetupWindowsTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/SelreDor";
            probe.Stop();
            mHost = new ServiceHost(mServer, new Uri(address));
            mHost.AddServiceEndpoint(typeof(ISetupWindowsServer), new BasicHttpBinding(), "");
            mHost.Open();

            SdlDB.DBServer = new SelreDorClient(new BasicHttpBinding(), new EndpointAddress(address));
            SdlDB.Active = true;
            SdlDB.CurrentApp = Enums.ShAppTypes.CorporateSkin;
            SdlCache.Users = new List<SdlUser> { new SdlUser { UserID = 3, LoginName = "ann", Firstname = "Ann", Lastname = "Smith", IsActive = true } };
            mServer.Records = new DataTable("Records");
            mServer.Records.Columns.Add("Folio", typeof(int));
            mServer.Records.Rows.Add(11);
            mServer.Records.Rows.Add(12);
        }

        public void Dispose()
        {
            mHost.Close();
        }

        private static T find<T>(Control pParent, string pName) where T : Control
        {
            return (T)pParent.Controls.Find(pName, true).Single();
        }

        private static T show<T>(T pForm) where T : Form
        {
            pForm.Show();
            Application.DoEvents();
            return pForm;
        }

        /// <summary>Runs pAction; a message box it shows is closed and its texts come back.</summary>
        private static List<string> messagesOf(Action pAction)
        {
            List<string> messages = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    messages.Add(string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                pAction();
            }
            finally
            {
                timer.Dispose();
            }
            return messages;
        }

        /// <summary>Types pText into the cell, as a user does.</summary>
        private static void edit(DataGridViewCell pCell, string pText)
        {
            pCell.DataGridView.CurrentCell = pCell;
            pCell.DataGridView.BeginEdit(true);
            pCell.DataGridView.EditingControl.Text = pText;
            pCell.DataGridView.EndEdit();
        }

        [Fact]
        public void TablesSetup_SavesTheChangedRowAndTheAddedRowOfTheTableShown()
        {
            FennolioTablesSetup form = show(new FennolioTablesSetup());
            find<ComboBox>(form, "TableComboBox").SelectedIndex = 1;
            DataGridView grid = find<DataGridView>(form, "RecordsGrid");
            edit(grid.Rows[0].Cells["Description"], "Provisional hold");
            find<Button>(form, "AddButton").PerformClick();
            edit(grid.Rows[1].Cells["Code"], "WL");
            Assert.Empty(messagesOf(() => find<Button>(form, "SaveButton").PerformClick()));
            form.Close();

            Assert.Equal(2, mServer.SavedStatuses.Count);
            Assert.Equal(7, mServer.SavedStatuses[0].ReservationStatusID);
            Assert.Equal("Provisional hold", mServer.SavedStatuses[0].Description);
            Assert.Equal("PR", mServer.SavedStatuses[0].Code);
            Assert.Equal(-1, mServer.SavedStatuses[1].ReservationStatusID);
            Assert.Equal("WL", mServer.SavedStatuses[1].Code);
            // The table is read again after the save.
            Assert.Equal(2, mServer.Calls.Count(c => c == "LoadAllReservationStatuses"));
        }

        [Fact]
        public void OnlineReservations_MarksTheChosenBookingChecked()
        {
            SuhOnlineReservations form = show(new SuhOnlineReservations());
            DataGridView grid = find<DataGridView>(form, "RecordsGrid");
            grid.ClearSelection();
            grid.Rows[1].Selected = true;
            Assert.Empty(messagesOf(() => find<Button>(form, "CheckedButton").PerformClick()));
            form.Close();

            Assert.Equal(new[] { "SetWebChecked2 3: 12" }, mServer.Calls);
        }
    }
}
