/*
 * Exercises the report centre, the deposits summary and the central reservation download of the
 * client without its real data server. Private members are reached through the reflection helpers
 * Field, SetField and Call. Server calls go to an in-process WCF host that WithDataService starts,
 * and AnyOperationService reads each request's arguments using the client contract's description
 * and passes them, with the operation name, to a test-supplied answer function. Tests capture
 * those arguments in locals from inside that function and assert on them once the service has been
 * torn down and the original client restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows.Forms;
using System.Xml;
using Message = System.ServiceModel.Channels.Message;
using JalvaVel.LordaliaWCF;
using ShMSOffice;
using Xunit;
using ZenviDex;
using static JalvaVel.LordaliaWCF.Enums;
using static JalvaVel.LordaliaWCF.Structs;

namespace Program.Tests
{
    /// <summary>
    /// DisableParallelization makes xUnit run this collection by itself rather than alongside other
    /// collections; the test class below joins it through its Collection attribute.
    /// </summary>
    [CollectionDefinition("ZenviDexCrs", DisableParallelization = true)]
    public class ZenviDexCrsCollection
    {
    }

    /// <summary>
    /// Jobs of ZenviDex and ShCRSInterface that run without the data server (the CRS tests
    /// answer its calls in-process): the report centre's
    /// tree and favourites built from given data, the deposits export to a sheet, and a downloaded
    /// central reservation turned into the property's reservation and transactions.
    /// They set the client's statics (SdlDB.Active, SdlDB.DBServer, the SdlCache lists), so they
    /// run on their own, after the classes that run side by side.
    /// </summary>
    [Collection("ZenviDexCrs")]
    public class ZenviDexCrsTests
    {
        /// <summary>
        /// Reads a private instance field by its exact name. If the name does not match, GetField
        /// returns null and the chained GetValue throws. A private field declared only on a base
        /// class is not found, because reflection does not return inherited private members.
        /// </summary>
        private static T Field<T>(object pObject, string pName)
        {
            return (T)pObject.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pObject);
        }

        /// <summary>
        /// Writes a private instance field, following the same lookup rules as Field; it gives a
        /// form the state its server-driven initialisation would otherwise supply.
        /// </summary>
        private static void SetField(object pObject, string pName, object pValue)
        {
            pObject.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pObject, pValue);
        }

        /// <summary>
        /// Invokes a private instance method by name. The method must not be overloaded, because
        /// GetMethod throws AmbiguousMatchException when more than one method matches. Exceptions
        /// raised inside the method arrive wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(object pObject, string pName, params object[] pArgs)
        {
            return pObject.GetType().GetMethod(pName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pObject, pArgs);
        }

        /// <summary>The report centre as initialize leaves it, for the given filter, without a server.</summary>
        private static SuhReportForm ReportCentre(ReportFilter pFilter)
        {
            // No product has its own report folder.
            // Without a connection the form opens with empty trees; the test fills them itself.
            JalvaVel.SdlDB.Active = false;
            // Both caches are replaced with fresh empty lists, not left holding what an earlier
            // test stored, so the tree depends only on the filter.
            JalvaVel.SdlCache.Products = new List<SdhProduct>();
            JalvaVel.SdlCache.ProductTypes = new List<SdhProductType>();
            // mFilter is written again after construction, so the filter is in place when
            // loadReports is called directly below.
            SuhReportForm form = new SuhReportForm(pFilter);
            // Supplies the active venue that the connected initialise would otherwise load from
            // the server.
            SetField(form, "mActiveVenue", new SdlVenueInfo { VenueID = 1, ReservationText1 = "Purpose" });
            SetField(form, "mFilter", pFilter);
            // Called last, after the fields it may read have been set.
            Call(form, "loadReports");
            return form;
        }

        [Fact]
        public void ReportCentre_FullTreeHoldsEachReportUnderItsHeaderInNameOrder()
        {
            using (SuhReportForm form = ReportCentre(ReportFilter.None))
            {
                TreeView tree = Field<TreeView>(form, "ReportTreeView");

                // More than ten headers shows that the full catalogue was built, not a filtered
                // subset.
                Assert.True(tree.Nodes.Count > 10);
                List<string> headers = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                // Comparing the headers with a copy sorted by current culture checks their order.
                // The next line checks that no header repeats: two nodes with the same header
                // would pass the order check but fail the distinct count.
                Assert.Equal(headers.OrderBy(h => h, StringComparer.CurrentCulture).ToList(), headers);
                Assert.Equal(headers.Count, headers.Distinct().Count());
                foreach (TreeNode header in tree.Nodes)
                {
                    // Header nodes carry no tag, which is how they differ from report nodes. Each
                    // report node's tag is its ReportInfo, whose mHeader must name the header it
                    // sits under and whose mName must be the node's text.
                    Assert.Null(header.Tag);
                    foreach (TreeNode report in header.Nodes)
                    {
                        ReportInfo info = (ReportInfo)report.Tag;
                        Assert.Equal(header.Text, info.mHeader);
                        Assert.Equal(info.mName, report.Text);
                        Assert.NotEqual(124, info.mReportID);
                    }
                }
            }
        }

        [Fact]
        public void ReportCentre_FilterShowsOnlyItsHeadersInTheNarrowTree()
        {
            // The two forms are built one after the other. ReportCentre resets the static caches
            // on each call, so the second build does not see the first's lists.
            using (SuhReportForm deposits = ReportCentre(ReportFilter.Deposits))
            using (SuhReportForm monthEnd = ReportCentre(ReportFilter.MonthEnd))
            {
                TreeView tree = Field<TreeView>(deposits, "CustomTreeView");
                Assert.NotEmpty(tree.Nodes);
                // Under the Deposits filter every surviving header contains "Deposits", and the
                // full report tree stays empty, so the filtered view lives only in CustomTreeView.
                Assert.All(tree.Nodes.Cast<TreeNode>(), n => Assert.Contains("Deposits", n.Text));
                Assert.Empty(Field<TreeView>(deposits, "ReportTreeView").Nodes);

                TreeView monthEndTree = Field<TreeView>(monthEnd, "CustomTreeView");
                // The Month End filter leaves exactly one header.
                Assert.Single(monthEndTree.Nodes);
                Assert.Equal("Month End", monthEndTree.Nodes[0].Text);
                // A single surviving header is expanded.
                Assert.True(monthEndTree.Nodes[0].IsExpanded);
            }
        }

        [Fact]
        public void ReportCentre_FavouritesShowEachGroupWithItsKnownReports()
        {
            using (SuhReportForm form = ReportCentre(ReportFilter.None))
            {
                TreeView reports = Field<TreeView>(form, "ReportTreeView");
                // Takes the first report of the first header as an ID the form knows, so the test
                // does not depend on any particular report ID.
                ReportInfo known = (ReportInfo)reports.Nodes[0].Nodes[0].Tag;

                // The groups are given out of name order, and one of them has a null mReports.
                // This checks that groups are sorted by name and that a null list gives an empty
                // group.
                SdlReportFavorites favourites = new SdlReportFavorites
                {
                    ReportFavorites = new List<ReportStruct>
                    {
                        new ReportStruct { mReportFavoriteID = 5, mName = "Zulu", mReports = new List<int> { known.mReportID, 99999 } },
                        new ReportStruct { mReportFavoriteID = 6, mName = "Alpha", mReports = null },
                    }
                };
                SetField(form, "mReportFavorites", favourites);
                Call(form, "loadFavorites");

                TreeView tree = Field<TreeView>(form, "CustomTreeView");
                // Alpha (ID 6) comes before Zulu (ID 5), so group nodes are ordered by name, not
                // by favourite ID. Each group node's tag is its mReportFavoriteID.
                Assert.Equal(new[] { "Alpha", "Zulu" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.Equal(6, tree.Nodes[0].Tag);
                Assert.Empty(tree.Nodes[0].Nodes);
                // The unknown report ID is left out.
                TreeNode report = Assert.Single(tree.Nodes[1].Nodes.Cast<TreeNode>());
                Assert.Equal(known.mName, report.Text);
                Assert.Equal(known.mReportID, ((ReportInfo)report.Tag).mReportID);
            }
        }

        [Fact]
        public void ReportCentre_RemoveTakesTheReportOutOfTheGroupItIsSelectedIn()
        {
            using (SuhReportForm form = ReportCentre(ReportFilter.None))
            {
                ReportInfo known = (ReportInfo)Field<TreeView>(form, "ReportTreeView").Nodes[0].Nodes[0].Tag;
                TreeView tree = Field<TreeView>(form, "CustomTreeView");
                // Records the mReportFavoriteID the client sends with RemoveReport; it stays 0 if
                // that call is never made.
                int removedFrom = 0;
                WithDataService((op, args) =>
                {
                    if (op == "RemoveReport")
                        removedFrom = ((ReportStruct)args["pReportStruct"]).mReportFavoriteID;
                    // Returning null lets the service send the default reply for the operation's
                    // return type.
                    return null;
                }, () =>
                {
                    // Creates an instance of the form's private nested ComboStruct with default
                    // values and selects it, so the remove handler finds a selected user.
                    object user = Activator.CreateInstance(typeof(SuhReportForm).GetNestedType("ComboStruct", BindingFlags.NonPublic));
                    Field<ComboBox>(form, "UsersComboBox").Items.Add(user);
                    Field<ComboBox>(form, "UsersComboBox").SelectedIndex = 0;
                    // The same report stands in both groups; it is removed under the second.
                    SetField(form, "mReportFavorites", new SdlReportFavorites
                    {
                        ReportFavorites = new List<ReportStruct>
                        {
                            new ReportStruct { mReportFavoriteID = 5, mName = "Alpha", mReports = new List<int> { known.mReportID } },
                            new ReportStruct { mReportFavoriteID = 6, mName = "Zulu", mReports = new List<int> { known.mReportID } },
                        }
                    });
                    Call(form, "loadFavorites");
                    // Selects the report under the second group (Zulu, ID 6). The assertion below
                    // shows that the handler takes the group from where the node is selected, not
                    // from the first group that holds that report.
                    tree.SelectedNode = tree.Nodes[1].Nodes[0];
                    // The click handler is invoked directly, with a null sender.
                    Call(form, "RemoveButton_Click", null, EventArgs.Empty);
                });
                Assert.Equal(6, removedFrom);
            }
        }

        /// <summary>
        /// Builds a payment whose TransactionID is ten times the reservation ID (reservation 11
        /// gives transaction 110) and whose created date equals its bank date. PaymentTypeID is 1
        /// on every row it builds.
        /// </summary>
        private static AccountingTransStruct Payment(int pResID, DateTime pEffective, DateTime pBank, string pGuest, string pCompany, decimal pAmount)
        {
            return new AccountingTransStruct
            {
                ReservationID = pResID, TransactionID = pResID * 10, PaymentTypeID = 1, EffectiveDate = pEffective, BankDate = pBank,
                CreatedDate = pBank, Description = "Deposit " + pResID, GuestName = pGuest, CompanyName = pCompany, Amount = pAmount
            };
        }

        [Fact]
        public void DepositsOnHand_ExportWritesTheHeldPaymentsAndTheirTotal()
        {
            // Every payment's dates are set relative to this close, so each row falls clearly on
            // one side of it.
            DateTime close = new DateTime(2026, 3, 31, 10, 20, 30);
            AccountingExportStruct data = new AccountingExportStruct
            {
                Balances = new AccountingExportBalances { CloseDate = close },
                Transactions = new List<AccountingTransStruct>
                {
                    // Banked by the close and applied after it: on hand.
                    Payment(11, close.AddDays(5), close.AddDays(-2), "Ann Smith", "", 150m),
                    Payment(12, close.AddDays(9), close.AddDays(-1), "Bob Jones", "Acme Travel", 250.5m),
                    // Applied by the close, or banked after it: not on hand.
                    Payment(13, close.AddDays(-1), close.AddDays(-3), "Cid", "", 70m),
                    Payment(14, close.AddDays(3), close.AddDays(1), "Dee", "", 80m),
                }
            };

            // The export format is a static setting. The test saves it, forces CSV so the output
            // can be read back as text, and restores it in the finally block even if the export
            // throws.
            ReportFormatTypes format = FennolioExcelApplication1.mReportFormatType;
            FennolioExcelApplication1.mReportFormatType = ReportFormatTypes.rfmtCSV;
            // This is the path the export is expected to write in the temp folder. Deleting it
            // first stops a file from an earlier run from satisfying the reads below; File.Delete
            // does not throw when the file is absent.
            string path = Path.Combine(Path.GetTempPath(), "310320" + "26Deposits On Hand (This Close)102030.csv");
            File.Delete(path);
            try
            {
                // OnHand with MonthEnd selects the deposits still held at the close.
                using (AccountingSummaryDeposits form = new AccountingSummaryDeposits(data, AccountingSummaryDeposits.ReportType.OnHand, ReportAccountingType.MonthEnd))
                {
                    // The sheet is written before it is opened; opening it may fail on a machine
                    // without a viewer.
                    form.DoExport();
                }
            }
            finally
            {
                FennolioExcelApplication1.mReportFormatType = format;
            }

            // Four lines: a header row, the two on-hand payments 11 and 12, and a total row.
            // Payments 13 and 14 are left out.
            string[] lines = File.ReadAllLines(path);
            Assert.Equal(4, lines.Length);
            Assert.StartsWith("\"Folio\"", lines[0]);
            Assert.Contains("\"Amount\"", lines[0]);
            Assert.StartsWith("\"11\"", lines[1]);
            Assert.Contains("\"Ann Smith\"", lines[1]);
            // A company name takes the guest's place.
            Assert.Contains("\"Acme Travel\"", lines[2]);
            Assert.DoesNotContain("Bob Jones", lines[2]);
            // The total is 150 + 250.5 = 400.50, written with two decimals.
            Assert.StartsWith("\"Total\"", lines[3]);
            Assert.EndsWith("\"400.50\"", lines[3]);
        }

        [Fact]
        public void DepositsApplied_ListsTheDepositsTheDataServiceReturnsWhenTheCloseHasNoTransactions()
        {
            // Columns added by name only are string columns, so every value, including the dates
            // and the amount, is stored as text.
            System.Data.DataTable table = new System.Data.DataTable("Deposits");
            foreach (string column in new[] { "ReservationID", "TransactionID", "DateEffective", "BankDate", "DateCreated", "Comments", "Company", "Guest", "Amount" })
                table.Columns.Add(column);
            table.Rows.Add("21", "210", "2026-03-30", "2026-03-01", "2026-03-01", "Deposit 21", "", "Ann Smith", "150");
            // An empty transaction list for the close is what sends the form to the data service.
            AccountingExportStruct data = new AccountingExportStruct
            {
                Balances = new AccountingExportBalances { CloseDate = new DateTime(2026, 3, 31) },
                Transactions = new List<AccountingTransStruct>()
            };

            // Only GetDataSet2 receives the table; every other operation gets the default reply.
            WithDataService((op, args) => op == "GetDataSet2" ? new System.Data.DataSet { Tables = { table } } : null, () =>
            {
                // Applied with Sales and a final argument of 4 builds the list in the constructor.
                // The list shows reservation 21 followed by a Total row.
                using (AccountingSummaryDeposits form = new AccountingSummaryDeposits(data, AccountingSummaryDeposits.ReportType.Applied, ReportAccountingType.Sales, 4))
                {
                    ListView list = Field<ListView>(form, "DepositsListView");
                    Assert.Equal(new[] { "21", "Total" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                }
            });
        }

        #region A data service that answers every operation of the client contract
        /// <summary>
        /// Stands in for the server in these tests: every operation of the client contract is
        /// answered from pAnswer (operation name and request arguments in, result out); ref
        /// arguments go back as they came, and any other result is the default of its type, a new
        /// object for a data contract, or an empty list.
        /// </summary>
        [ServiceContract(Name = "ISelreDor", Namespace = "http://tempuri.org/")]
        public interface IAnyOperation
        {
            /// <summary>
            /// An Action and ReplyAction of "*" make this one method receive every request sent to
            /// the endpoint and reply with any action. Together with the contract name and
            /// namespace above, this lets one method serve each operation of the client contract.
            /// </summary>
            [OperationContract(Action = "*", ReplyAction = "*")]
            Message Process(Message pRequest);
        }

        /// <summary>
        /// Single means one service object holds the answer function for the host's lifetime.
        /// Multiple lets requests run on it concurrently.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class AnyOperationService : IAnyOperation
        {
            /// <summary>
            /// The client contract's description is read once per type. It supplies each
            /// operation's request action, argument parts, wrapper names and return type.
            /// </summary>
            private static readonly ContractDescription Contract = ContractDescription.GetContract(typeof(ISelreDor));
            private readonly Func<string, Dictionary<string, object>, object> mAnswer;

            public AnyOperationService(Func<string, Dictionary<string, object>, object> pAnswer)
            {
                mAnswer = pAnswer;
            }

            /// <summary>
            /// Finds the operation whose request action matches the incoming header; First throws
            /// if no operation matches.
            /// </summary>
            public Message Process(Message pRequest)
            {
                OperationDescription operation = Contract.Operations.First(o => o.Messages[0].Action == pRequest.Headers.Action);
                Dictionary<string, object> args = new Dictionary<string, object>();
                using (XmlDictionaryReader reader = pRequest.GetReaderAtBodyContents())
                {
                    // Steps into the request wrapper, then reads the contract's parts in
                    // declaration order. A part whose element is not next in the stream is skipped
                    // and left out of args.
                    reader.ReadStartElement();
                    foreach (MessagePartDescription part in operation.Messages[0].Body.Parts)
                    {
                        reader.MoveToContent();
                        if (reader.LocalName == part.Name)
                            args[part.Name] = new DataContractSerializer(part.Type, part.Name, part.Namespace).ReadObject(reader);
                    }
                }

                // Messages[1] is the reply description. mAnswer is called only for operations with
                // a non-void return. Otherwise a null answer is replaced by Default of the return
                // type: an int operation answered with null returns 0, and a list returns a new
                // empty list.
                MessageDescription reply = operation.Messages[1];
                object result = reply.Body.ReturnValue == null || reply.Body.ReturnValue.Type == typeof(void) ? null : mAnswer(operation.Name, args) ?? Default(reply.Body.ReturnValue.Type);
                // The reply reuses the request's message version and carries the reply action from
                // the contract.
                return Message.CreateMessage(pRequest.Version, reply.Action, new ReplyWriter(reply, result, args));
            }

            /// <summary>
            /// Strings get an empty string and value types their zero value. Arrays and types
            /// without a public parameterless constructor get null. Anything else, such as a List
            /// or a data contract, gets a new instance.
            /// </summary>
            private static object Default(Type pType)
            {
                if (pType == typeof(string))
                    return "";
                if (pType.IsValueType || pType.IsArray || pType.GetConstructor(Type.EmptyTypes) == null)
                    return pType.IsValueType ? Activator.CreateInstance(pType) : null;
                return Activator.CreateInstance(pType);
            }

            /// <summary>
            /// Writes the reply body: the wrapper element, then the return value, then each reply
            /// part (the ref or out arguments). Each part is echoed from the request arguments, or
            /// given its default if absent. Calling base(true) marks the body as buffered, so it
            /// can be written more than once.
            /// </summary>
            private class ReplyWriter : BodyWriter
            {
                private readonly MessageDescription mReply;
                private readonly object mResult;
                private readonly Dictionary<string, object> mArgs;

                public ReplyWriter(MessageDescription pReply, object pResult, Dictionary<string, object> pArgs) : base(true)
                {
                    mReply = pReply;
                    mResult = pResult;
                    mArgs = pArgs;
                }

                protected override void OnWriteBodyContents(XmlDictionaryWriter pWriter)
                {
                    pWriter.WriteStartElement(mReply.Body.WrapperName, mReply.Body.WrapperNamespace);
                    if (mReply.Body.ReturnValue != null && mReply.Body.ReturnValue.Type != typeof(void))
                        write(pWriter, mReply.Body.ReturnValue, mResult);
                    foreach (MessagePartDescription part in mReply.Body.Parts)
                        write(pWriter, part, mArgs.ContainsKey(part.Name) ? mArgs[part.Name] : Default(part.Type));
                    pWriter.WriteEndElement();
                }

                /// <summary>
                /// Serializes the value under the part's element name and namespace, which is where
                /// the client proxy looks for it.
                /// </summary>
                private static void write(XmlDictionaryWriter pWriter, MessagePartDescription pPart, object pValue)
                {
                    new DataContractSerializer(pPart.Type, pPart.Name, pPart.Namespace).WriteObject(pWriter, pValue);
                }
            }
        }

        /// <summary>
        /// Gets an unused loopback port by binding to port 0, reading the port the system assigned,
        /// and releasing it for the host.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs pCall with SdlDB.DBServer pointing at a data service that answers with pAnswer.</summary>
        private static void WithDataService(Func<string, Dictionary<string, object>, object> pAnswer, Action pCall)
        {
            // Raises the binding's default 65,536-byte message limit. Host and client share this
            // binding, so large requests and replies such as DataSets get through in both
            // directions.
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            Uri address = new Uri("http://127.0.0.1:" + FreePort() + "/SelreDor");
            // Passing a service instance to ServiceHost requires the Single instance mode declared
            // on the service.
            ServiceHost host = new ServiceHost(new AnyOperationService(pAnswer));
            host.AddServiceEndpoint(typeof(IAnyOperation), binding, address);
            host.Open();
            // The current client is saved and restored in the finally block, so later code gets
            // the original server back even if pCall throws. The test client is aborted, not
            // closed, because Abort does not throw on a faulted channel.
            SelreDorClient server = JalvaVel.SdlDB.DBServer;
            JalvaVel.SdlDB.DBServer = new SelreDorClient(binding, new EndpointAddress(address));
            try
            {
                pCall();
            }
            finally
            {
                JalvaVel.SdlDB.DBServer.Abort();
                JalvaVel.SdlDB.DBServer = server;
                host.Close();
            }
        }
        #endregion

        [Fact]
        public void CRSDownload_TurnsTheBookingsTransactionsIntoOneTransactionPerNight()
        {
            // Arrival is set relative to today.
            DateTime arrival = DateTime.Today.AddDays(10);
            SdhReservation reservation = new SdhReservation { ReservationID = 500, RateNameID = 3, AgentID = 44, UserID = 9, DateArrival = arrival };
            LANREVO.SdlReservation booking = new LANREVO.SdlReservation { FromOwnWebsite = false };
            LANREVO.SdlTransaction[] transactions =
            {
                // Two nights of accommodation for two adults and a child, with its tax.
                new LANREVO.SdlTransaction { TransactionID = 71, IsAccommodation = true, Nights = 2, Amount = 300m, Tax = 30m, ProductID = 7, Adults = 2, Child1 = 1,
                    DateEffective = arrival, Comments = "Room", Row_ReservationID = 1, Original_Row_ReservationID = 1 },
                // A deposit paid on the agent's account.
                new LANREVO.SdlTransaction { TransactionID = 72, PaymentTypeID = 2, Nights = 1, Amount = -100m, Quantity = 1, OnAccount = true, DateEffective = arrival,
                    BankDate = arrival.AddDays(-20), CreditCardReference = "REF1", Row_ReservationID = 1, Original_Row_ReservationID = 1 },
                // Two nights of an expense of the central system's type 1, the property's type 7.
                new LANREVO.SdlTransaction { TransactionID = 73, ExpenseTypeID = 1, Nights = 2, Amount = 20m, Quantity = 1, DateEffective = arrival,
                    Row_ReservationID = 1, Original_Row_ReservationID = 1 },
            };

            // Each SaveCRSInterface call carries one property transaction. They are collected in
            // call order, and each call is answered true.
            List<SdhTransaction> saved = new List<SdhTransaction>();
            bool ok = false;
            WithDataService((op, args) =>
            {
                if (op == "SaveCRSInterface")
                {
                    saved.Add((SdhTransaction)args["pTran"]);
                    return true;
                }
                return null;
            }, () =>
            {
                ShCRSInterface.ShCRSInterface crs = new ShCRSInterface.ShCRSInterface();
                // saveTransactions receives the property reservation, the booking, null as its
                // third argument, and the downloaded transactions; its bool result is asserted
                // below.
                ok = (bool)Call(crs, "saveTransactions", reservation, booking, null, transactions);
            });

            Assert.True(ok);
            // Five saves: two for the two accommodation nights, one for the payment, and two for
            // the two expense nights, in that order.
            Assert.Equal(5, saved.Count);
            // The expense's central type 1 is saved as the property's type 7.
            Assert.All(saved.Skip(3), t => Assert.Equal(7, t.ExpenseTypeID));

            // Each accommodation night gets half of the 300 amount and half of the 30 tax (150 and
            // 15), and a quantity of 3 from two adults plus one child. It keeps the reservation's
            // rate 3 and ID 500, has AccountID -1, and links back to downloaded transaction 71.
            Assert.All(saved.Take(2), t =>
            {
                Assert.Equal(150m, t.Amount);
                Assert.Equal(15m, t.Tax1);
                Assert.Equal((short)3, t.Quantity);
                Assert.Equal(7, t.ProductID);
                Assert.Equal(3, t.RateNameID);
                Assert.Equal(-1, t.AccountID);
                Assert.Equal(500, t.ReservationID);
                Assert.Equal(71, t.CRS_TransactionID);
            });
            // The nights take consecutive effective dates, starting on the arrival date.
            Assert.Equal(arrival, saved[0].DateEffective);
            Assert.Equal(arrival.AddDays(1), saved[1].DateEffective);

            // The payment keeps its amount, type, bank date and reference. With OnAccount set it
            // is charged to agent account 44, and it carries no rate (-1).
            SdhTransaction payment = saved[2];
            Assert.Equal(-100m, payment.Amount);
            Assert.Equal(2, payment.PaymentTypeID);
            Assert.Equal(44, payment.AccountID);
            Assert.Equal(-1, payment.RateNameID);
            Assert.Equal(arrival.AddDays(-20), payment.BankDate);
            Assert.Equal("REF1", payment.CreditCardReference);
        }

        [Fact]
        public void CRSDownload_RecordsTheAgentsCommissionOnARateTheAgentHasNoRowFor()
        {
            // Replaced by the row the client sends to InsertAccountRates.
            AccountRatesInfo inserted = new AccountRatesInfo();
            WithDataService((op, args) =>
            {
                // LoadAllAccountRates returns no agent rates, so agent 44 has no row for rate 3.
                if (op == "LoadAllAccountRates")
                    return new SdhAccountRates { AgentRates = new List<AccountRatesInfo>() };
                if (op == "InsertAccountRates")
                    inserted = (AccountRatesInfo)args["pRateInfo"];
                return null;
            }, () => Call(new ShCRSInterface.ShCRSInterface(), "addCommToRate", 44, 12.5f, 3, true));

            Assert.Equal(44, inserted.mAccountID);
            Assert.Equal(3, inserted.mRateNameID);
            // The float 12.5 is exact in binary, so comparing it with the double 12.5 is exact.
            Assert.Equal(12.5, inserted.mCommission);
        }

        [Fact]
        public void CRSDownload_TurnsTheBookingIntoTheReservation()
        {
            DateTime arrival = DateTime.Today.AddDays(10);
            LANREVO.SdlReservation booking = new LANREVO.SdlReservation
            {
                ReservationID = 500, ProductID = 12, DateArrival = arrival, DateDeparture = arrival.AddDays(3), Adults = 2, Child1 = 1,
                GroupName = "Smith Party", Remarks = "Late arrival", Voucher = "V-77", WebResNumber = "W123", FromOwnWebsite = true,
                DepositDue = 250m, AccommodationTotal = 900m, CreatedBy = "", CancelUser = "", PayByName = "", BookedByName = ""
            };
            SdhReservation reservation = new SdhReservation();
            SdlVenueInfo venue = new SdlVenueInfo { VenueID = 1, InterfaceUserID = 33 };

            List<string> messages = new List<string>();
            // Messages raised through the static evShowTextMessage event are collected so that a
            // failed assignment reports them in the assertion. The handler is removed in the
            // finally block so the static event does not keep this test's list for later tests.
            ShCRSInterface.ShCRSInterface.delShowTextMessage log = m => messages.Add(m);
            ShCRSInterface.ShCRSInterface.evShowTextMessage += log;
            bool ok = false;
            try
            {
                // Every call gets the default reply for its return type.
                WithDataService((op, args) => null, () =>
                {
                    // assignValues receives false, the booking, the reservation it fills, the
                    // venue, and 5 as the website rate.
                    ok = (bool)Call(new ShCRSInterface.ShCRSInterface(), "assignValues", false, booking, reservation, venue, 5);
                });
            }
            finally
            {
                ShCRSInterface.ShCRSInterface.evShowTextMessage -= log;
            }

            Assert.True(ok, string.Join("; ", messages));
            Assert.Equal(500, reservation.ReservationID);
            Assert.Equal(12, reservation.ProductID);
            Assert.Equal(arrival, reservation.DateArrival);
            Assert.Equal(arrival.AddDays(3), reservation.DateDeparture);
            Assert.Equal(2, reservation.Adults);
            Assert.Equal(1, reservation.Child1);
            Assert.Equal("Smith Party", reservation.GroupName);
            Assert.Equal("V-77", reservation.Voucher);
            Assert.Equal(250m, reservation.DepositAmount);
            // A website booking without a rate of its own takes the website rate.
            Assert.Equal(5, reservation.RateNameID);
            // Without a creator the venue's interface user made it.
            Assert.Equal(33, reservation.UserID);
        }

        [Fact]
        public void CRSDownload_GivesEachChildCategoryItsOwnPriceInTheCustomRate()
        {
            DateTime arrival = DateTime.Today.AddDays(10);
            LANREVO.SdlReservation booking = new LANREVO.SdlReservation
            {
                ReservationID = 500, ProductID = 12, DateArrival = arrival, DateDeparture = arrival.AddDays(3), Adults = 2, Child2 = 1, Child3 = 1,
                PricePerDaySharing = 200m, PricePerDayChild2 = 40m, PricePerDayChild3 = 30m, FromOwnWebsite = false,
                CreatedBy = "", CancelUser = "", PayByName = "", BookedByName = ""
            };
            // Holds the custom rate sent to SaveCustomRates; it stays null if nothing is saved.
            SdhCustomRate saved = null;
            bool ok = false;
            WithDataService((op, args) =>
            {
                if (op != "SaveCustomRates")
                    return null;
                saved = (SdhCustomRate)args["pCustomRate"];
                return true;
            }, () =>
            {
                ok = (bool)Call(new ShCRSInterface.ShCRSInterface(), "assignValues", false, booking, new SdhReservation(), new SdlVenueInfo { VenueID = 1 }, 5);
            });

            Assert.True(ok);
            // The sharing price of 200 becomes the adult per-person price. Child1 has no price
            // given and stays 0, while Child2 and Child3 carry their own 40 and 30.
            Assert.Equal(200m, saved.Adultpp);
            Assert.Equal(0m, saved.Child1pp);
            Assert.Equal(40m, saved.Child2pp);
            Assert.Equal(30m, saved.Child3pp);
        }
    }
}
