/*
 * Exposes a per-call WCF web service. Its operations add cross-origin headers to the HTTP response
 * and then do one of two things: run caller-supplied SQL text or stored procedures against a
 * database, or forward to account-rate operations on SdhAccountRates. Every operation other than
 * GetOptions, GetOptions1 and InitAll calls BypassCrossDomain first, then opens a connection from
 * Utils, runs one command and returns a DataSet, a row count or the rate call's result. The
 * ServiceBehavior creates a new instance for each call and the class has no fields, so calls share
 * no state and may run concurrently. An ApplicationException is rethrown as a FaultException
 * marked as the sender's fault; other exceptions pass out unchanged, and with
 * IncludeExceptionDetailInFaults set their details reach the client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Runtime.InteropServices;
using BelraBex;
using SHD = BelraBex.SHD;
using SBase;

namespace SelreDor {

    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [Guid("8A530C10-1753-4C53-8166-DB84F1DDD138")]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults=true, MaxItemsInObjectGraph=System.Int32.MaxValue)]
    public partial class SelreDor : ISelreDor {

        //DO NOT REMOVE - THIS IS USED TO WORK OUT THE HEADERS OPTIONS FOR THE WEB CALL
        public void GetOptions() {
            // These three headers are what a browser's CORS preflight check reads: any origin, the
            // listed methods and a Content-Type request header are allowed. That lets cross-origin
            // POSTs with a non-simple Content-Type, such as JSON, go through.
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
            // GET and POST are allowed by browsers anyway, but any other verb a browser client
            // uses, such as PUT or DELETE, would be refused at preflight unless it is added to
            // this list.
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
            // Content-Type is the only non-safelisted request header permitted. A browser client
            // that sends any other custom header is blocked before its request reaches this
            // service.
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "Content-Type");
        }

        /// <summary>
        /// Sends the same three headers as GetOptions. The string argument is never read, so the
        /// response is identical whatever value it holds.
        /// </summary>
        public void GetOptions1(string e) {
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Headers", "Content-Type");
        }

        /// <summary>
        /// Adds only the allow-origin header, with the wildcard letting any site read the response.
        /// Browsers ignore a wildcard origin on requests sent with credentials such as cookies.
        /// </summary>
        private void BypassCrossDomain() {
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
        }

        //DO NOT REMOVE - USED TO BUILD CLASSES IN JAVASCRIPT BROWSER BASED APPS
        public void InitAll(
                Structs S,
                Structs.AccountRatesInfo s1, Structs.AccountsStruct s2, Structs.ActivityDetails s3, Structs.AllDebtors s4,
                Structs.AppSecurityInfo s5, Structs.AvailableProductType s6, Structs.availProdTypes s7, Structs.BillAccount s8,
                Structs.BillingAccountDetails s9, Structs.BlockedReservation s10, Structs.cashFlowReportRow s11, Structs.ChargeInfo s12,
                Structs.CommFixTax s13, Structs.CommTransactions s14, Structs.ContextMenuItems s15, Structs.Criteria s16, Structs.DateComboStruct s17,
                Structs.dateStruct s18, Structs.DBParam s19, Structs.DebtorAgeing s20, Structs.DebtorCommTrans s21, Structs.DebtorInvoice s22,
                Structs.DebtorInvoices s23, Structs.Debtors s24, Structs.DebtorTrans s25, Structs.ReservationDepositValues s26, Structs.DetailsStruct s27,
                Structs.expenseType s28, Structs.ExtraProduct s29, Structs.ForecastingGroupStruct s30, Structs.Function s31, Structs.GLTransaction s32,
                Structs.groupDetails s33, Structs.GroupInfo s34, Structs.GuestAgeing s35, Structs.GuestInfo s36, Structs.InvoiceLayoutInfo s37, Structs.InvoiceList s38,
                Structs.LevyInfo s39, Structs.mAgeing s40, Structs.mARTrans s41, Structs.MerchantInfo s42, Structs.mPayments s43, Structs.mUnallocPay s44, Structs.PaymentResponsibility s45,
                Structs.PreviousBedNightDetails s46, Structs.RateLevyInfo s47, Structs.RecipeStruct s48, Structs.ReportDetails s49,
                Structs.ReportInfo s50, Structs.reportRow s51, Structs.ReportStruct s52, Structs.ReserInfo s53, Structs.Reservations s54, Structs.ResInfo s55,
                Structs.ResTrans s56, Structs.ReturnMessage s57, Structs.SdlOneRefresh s58, Structs.SdlRevenueStruct s59, Structs.SupportContact s60,
                Structs.Survey s61, Structs.TaxInfo s62, Structs.TimerSpeedStruct s63, Structs.TipInfo s64, Structs.toStruct s65, Structs.UnallocatedPayment s66,
                Structs.UnallocatedPayments s67, Structs.UserSecInfo s68, Structs.AgentDetails s69, Structs.DepositsPaid s70, Structs.StockTransferInfo s71,
                Structs.ReservationAllocateDetails s72, Structs.InvoiceDetailsStruct s73, Structs.AutomateEntry s74, Structs.StockVerifyDetails s75,
                Structs.CategoryStoragePrinter s76, Structs.POSPrinterMessages s77, Structs.ProductForPrint s78, Structs.POSProductsPerPrinter s79, Structs.PosRateNames s80,
                Structs.PosAccount s81, Structs.POSPrintDetails s82, Structs.PosTransactionListViewDetails s83, Structs.PurchaseOrderDetailsStruct s84,
                Structs.ProcessCancellationStruct s85, Structs.TypeStruct s86, RateInfo s87, Structs.APIInfo s88, Structs.PosPlateDetails s89, Structs.ReserTagInfo s90,
                Structs.RateAmmountValuesStruct s91, Structs.PaymentDevice s92, Structs.TrialBalanceStruct s93, Structs.AccountingTransStruct s94,
                Structs.TBLedgerBalances s95, Structs.TransactionsReversalDetail s96, Structs.AccountingReconStruct s97, Structs.DashboardItem s98,
                Structs.TransactionsVerifyStruct s99, Structs.PosRateRulesStruct s100, Structs.PosRulesTabDetails s101, Structs.PosRulesTransDetails s102, Structs.ProductCostPrices s103,
                Structs.DBScriptInfo s104, Structs.IssueStockStruct s105, Structs.DeliveryContact s106, Structs.ContactSearchCriteria s107, Structs.AccountingPostData s108,
                Structs.AccountingLineItem s109, Structs.CurrentPaxNumber s110, Structs.UnInvoicedCheckedOutReservations s111, Structs.ComboStruct s112, Structs.OutstandingBalanceReportData s113,
                Structs.GoodsReturnDetailsStruct s114, Structs.UnitsInStorageAreaStruct s115, StockClose.StockCloseListItem s116, StockCloseDetails.StockCloseByStorageAreaStruct s117,
                Structs.ChannelsStruct s118, Structs.RatesSetup s119, Structs.RoomTypeImageStruct s120, Structs.VenueChannelInfo s121, Structs.ImageTagStruct s122, Structs.LordaliaSpecial s123, Structs.ResponseStruct s124,

                Enums E,
                Enums.AccountType e1, Enums.AccountTypeConsts e2, Enums.ActivityCategory e3, Enums.AgeingDays e4, Enums.AutomateTransConsts e5, Enums.BankswitchType e6,
                Enums.cashFlowTypes e7, Enums.ColumnFlag e8, Enums.CommunicationType e9, Enums.ContactDataTypes e10, Enums.ContactTypeConsts e11, Enums.CreditCardTypeConsts e12,
                Enums.DataTypes e13, Enums.DateSelectionConsts e14, Enums.DayType e15, Enums.debtTypes e16, Enums.deleteType e17, Enums.DepositDateType e18, Enums.ExpenseTypeConsts e19,
                Enums.FTPFileType e20, Enums.functions e21, Enums.GLType e22, Enums.GroupSkinInvoiceType e23, Enums.GuestTypes e24, Enums.HTMLDocType e25, Enums.incomeTypes e26,
                Enums.InvoiceDisplay e27, Enums.InvoiceFormat e28, Enums.InvoiceSummarise e29, Enums.InvoiceType e30, Enums.InvoiceTypeConsts e31, Enums.InvResp e32, Enums.invType e33,
                Enums.KeyCardUserGroups e34, Enums.KeyType e35, Enums.LevyAmountTypes e36, Enums.LevyRateTypeEnum e37, Enums.MonthEndFilter e38, Enums.NoteEntity e39, Enums.OffsetType e40,
                Enums.OperatorType e41, Enums.PaymentTypeConsts e42, Enums.ProductConsts e43, Enums.ProductTypeConsts e44, Enums.ProductTypeTypes e45, Enums.RateConsts e46,
                Enums.RateNameIDConsts e47, Enums.RateTypeConsts e48, Enums.RecurrenceType e49, Enums.ReportFilter e50, Enums.ReportName e51, Enums.ReportType e52, Enums.repType e53,
                Enums.ReservationStatsReportType e54, Enums.ReservationStatusConsts e55, Enums.ReservationTypes e56, Enums.ReversalTypes e57, Enums.SalesDepartment e58,
                Enums.SalesDepartments e59, Enums.SdlDBName e60, Enums.SecurityCategoryTypes e61, Enums.ShAppTypes e62, Enums.ShConfSetupTypes e63, Enums.ShExportTypes e64,
                Enums.ShProductTypeGrading e65, Enums.SkinTypes e66, Enums.StatusChangeAllowed e67, Enums.FennolioTransactionReportName e68, Enums.SuReservationAnalysisReportType e69,
                Enums.TaskStatusesConsts e70, Enums.TellephoneInterfaces e71, Enums.totAgeing e72, Enums.TransactionStatus e73, Enums.transactionType e74, Enums.TransactionTypes e75,
                Enums.TransactionViewConsts e76, Enums.TransType e77, Enums.TypeSelectionConsts e78, Enums.ValueOption e79, Enums.WaitListTypeConsts e80,  
                Enums.MeasurementTypes e81,  Enums.AccountingSystem e82, Enums.KeyCardProviders e83, 
                Enums.PurchaseOrderIndicator e84, Enums.ChannelID e85, Enums.BookingComReportType e86, Enums.ReplicateOptions e87, Enums.RoundOption e88, Enums.BookingIntervals e89, Enums.CMSCalendarViews e90, Enums.ChargePackageExtrasOn e91, Enums.ReservationBreakdownType e92, Enums.DashboardItems e93, Enums.PosTableType e94, 
                Enums.CashDenominationType e95, Enums.POSRateRuleType e96, Enums.ModifierRuleType e97, Enums.PaymentDeviceModel e98, Enums.PayBayTransactionType e99, Enums.DefaultTerminalNo e100, Enums.MealCategoryTimes e101, Enums.BDCRoomTypeCodes e102,
                Enums.DiscountReasons e103, Enums.ESDDevice e104,

                Column c1, Columns c2, GoodsOnHand c3, GoodsReceivedDetails c4, GoodsReceivedHeader c5,
                Recipes c6, SalesDepartment c7, SalesDepartments c8, SdhAccountRates c9, SdhAccReceivable c10, SdhBankPayments c11, SdhBankSwitch c12, SdhBilkers c13,
                SdhBudget c14, SdhBudgets c15, SdhCommission c16, SdhCommissionTransactions c17, SdhConferenceReservation c18, SdhConferenceSetup c19, SdhConferenceTransaction c20,
                SdhCreditNote c21, SdhCurrencies c22, SdhCurrency c23, SdhCustomRate c24, SdhDebtor c25, SdhDebtors c26, SdhInvoice c27, SdhInvoiceDataSet c28, SdhInvoiceLayout c29,
                SdhInvoiceSearch c30, SdhLevies c31, SdhMonthRates c32, SdhPosTab c33, SdhProduct c34, SdhProducts c35, SdhProductStatus c36, SdhProductStatuses c37, SdhProductType c38,
                SdhProductTypes c39, SdhQuote c41, SdhRateName c42, SdhRateNames c43, SdhReceipts c44, SdhReservation c45, SdhSxConferenceSetup c48, SdhTaxes c49,
                SdhTransaction c50, SdhTransactionGenerate c51, SdhTransactionLayout c52, SdhTreeLayouts c53, SdhUserSecurity c54, SdlAccount c55, SdlAccountType c56, SdlAccountTypes c57,
                SdlActivityLog c58, SdlAttachment c59, SdlCache c60, SdlCities c61, SdlCity c62, SdlConferenceType c63, SdlConferenceTypes c64, SdlContact c65, SdlContactText1 c66,
                SdlContactText1s c67, SdlContactText2 c68, SdlContactText2s c69, SdlContactType c70, SdlContactTypes c71, SdlCountries c72, SdlCountry c73, SdlDBScripts c75,
                SdlDisplayValue c76, SdlDivision c77, SdlDivisions c78, SdlEmailMessage c79, SdlExpenseType c80, SdlExpenseTypes c81, SdlGLCode c82, SdlImage c83, SdlLookupElement c84,
                SdlLookupList c85, SdlMapiEmail c86, SdlMarketCategories c87, SdlMarketCategory c88, SdlMonthEnds c89, SdlNote c90, SdlOpenReservations c91, SdlPastelExport c92,
                SdlPaymentType c93, SdlPaymentTypes c94, SdlProfiles c95, SdlRecurrence c96, SdlReferal c97, SdlReferals c98, SdlRefresh c99, SdlReportFavorites c100,
                SdlReservationReason c101, SdlReservationReasons c102, SdlReservationStatus c103, SdlReservationStatuses c104, SdlReservationType c105, SdlReservationTypes c106,
                SdlSearches c107, SdlSequence c108, SdlSyntax c111, SdlSyntaxEntry c112, SdlUser c114, SdlUserLogin c115, SdlUsers c116, SdlVenueInfo c117, SdlVenues c118,
                SRSInterface c120, StockTakeSchedule c121, SubCategories c122, SubCategory c123, Table c124, Tables c125, SHD.PMS2SHD c126, SHD.SdlSMS c127, StorageArea c129, StorageAreas c130,
                SellingOptions c131, ProductVolume c134, ProductWeight c135, StockLoss c136, SdhBudgetTable c137, SdhBudgetsTable c138, AutomateCorrespondence c139, 
                SdlMealCategory c140, SdlMealCategories c141, SdhTerminals c142, PredefinedTable c143, PredefinedTables c144, SdlPurchaseOrderHeader c145, PurchaseOrderDetails c146,
                SdlFeePolicies c147, SdlRestaurant c148, SdlAttractions c149,PosEmployeeAccount c150, ConfInvoiceSetupClass c151, ConfTransactionLayout c152,
                Dashboard.IncomeAnalysisModel c153, Dashboard.ReservationsBreakdownModel c154, Dashboard.RevenueReportModel c155, Structs.POSRemoteResInHouseGuests c156, Structs.ReservationProductDetails c157, Structs.ReservationDetails c158, Structs.POSRemoteResAccount c159,
                StockPlanner c160, ChannelProperty c161, ChannelPropertyRates c162, WebRoomType c163, BDCOpportunity c164, SdlChannelVenueSpecial c165, SdlChannel c166, SdlVenueChannel c167, WebProduct c168,
                BDCPromotion c169,SelreDor SS
                ) {
        }

        /// <summary>
        /// Passes an empty shared database name, which GetDataSet3 treats as a request for the
        /// default connection from Utils.newConnection().
        /// </summary>
        public DataSet GetDataSet1(string pSQLstr) {
            BypassCrossDomain();
            return this.GetDataSet3(pSQLstr, "");
        }

        public DataSet GetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters) {
            try {
                BypassCrossDomain();
                // The connection comes from Utils.newConnection(), so the caller supplies no
                // server or credentials to this method.
                SqlConnection conn = Utils.newConnection();
                conn.Open();
                // CommandTimeout of 0 means ADO.NET waits without limit, so a long query holds the
                // connection and this call until SQL Server finishes it.
                SqlCommand comm = new SqlCommand(pSQLstr, conn) { CommandTimeout = 0 };
                foreach (Structs.DBParam param in pParameters) {
                    // The type is set before the value, so DBType decides how the value is
                    // converted when it is sent. A C# null Value counts as no value supplied
                    // rather than SQL NULL, so a caller who needs NULL must pass DBNull.Value.
                    comm.Parameters.Add(param.Name, param.DBType).Value = param.Value;
                }
                SqlDataAdapter daResult = new SqlDataAdapter(comm);
                DataSet dsResult = new DataSet();
                // Fill adds one DataTable per result set, named Table, Table1 and so on. A batch
                // with two SELECTs therefore yields two tables in that order, and statements that
                // return no result set add none.
                daResult.Fill(dsResult);
                // Fill leaves an already open connection open, so it must be closed explicitly
                // here.
                conn.Close();
                return dsResult;
            }
            catch (ApplicationException oEx) {
                // The original exception becomes the fault detail and its message the fault
                // reason, and the "Sender" code marks the caller's input as the cause. A
                // SqlException is not an ApplicationException, so it leaves this method exactly as
                // thrown.
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Chooses the connection from pSharedDBName: null or empty gives the default connection,
        /// and any other value is passed to Utils.newSharedContactsConnection as a database name.
        /// The nested usings dispose the adapter, then the command, then the connection, which
        /// closes it even when Fill throws.
        /// </summary>
        public DataSet GetDataSet3(string pSQLstr, string pSharedDBName) {
            try {
                BypassCrossDomain();
                // dsResult is created outside the usings so it can be returned after the
                // connection is disposed. A filled DataSet keeps its rows in memory and needs no
                // open connection.
                DataSet dsResult = new DataSet();
                using(SqlConnection conn = String.IsNullOrEmpty(pSharedDBName) ? Utils.newConnection() : Utils.newSharedContactsConnection(pSharedDBName)) {
                    using(SqlCommand comm = new SqlCommand(pSQLstr, conn) {   CommandTimeout = 0    }) {
                        conn.Open();
                        using(SqlDataAdapter daResult = new SqlDataAdapter(comm)) {
                            daResult.Fill(dsResult);
                        }
                    }
                }
                return dsResult;
            }
            catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>(oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// With CommandType set to StoredProcedure, pName is a procedure name, not SQL text.
        /// "dbo.MyProc" works but "EXEC dbo.MyProc" does not. A procedure that declares required
        /// parameters fails here with a SqlException, since none are supplied.
        /// </summary>
        public DataSet GetDataSetStoredProcedure1(string pName) {
            try {
                BypassCrossDomain();
                SqlConnection conn = Utils.newConnection();
                conn.Open();
                SqlDataAdapter adap = new SqlDataAdapter(new SqlCommand(pName, conn) { CommandTimeout = 0, CommandType = CommandType.StoredProcedure });
                DataSet result = new DataSet();
                // Each result set the procedure produces becomes its own table in result, in the
                // order the procedure returns them.
                adap.Fill(result);
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// SqlClient sends stored procedure parameters by name, so the order of pParameters does
        /// not matter, but each Name must match a parameter the procedure declares.
        /// </summary>
        public DataSet GetDataSetStoredProcedure2(string pName, List<Structs.DBParam> pParameters) {
            try {
                BypassCrossDomain();
                SqlConnection conn = Utils.newConnection();
                conn.Open();
                SqlCommand comm = new SqlCommand(pName,conn) {   CommandTimeout = 0   };
                comm.CommandType = CommandType.StoredProcedure;
                foreach (Structs.DBParam param in pParameters) {
                    // Each parameter keeps the default Input direction, so the procedure's OUTPUT
                    // parameters and return value are never read back; only result sets reach the
                    // caller.
                    comm.Parameters.Add(param.Name, param.DBType).Value = param.Value;
                }
                SqlDataAdapter adap = new SqlDataAdapter(comm);
                DataSet result = new DataSet();
                adap.Fill(result);
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Delegates with an empty shared database name, so the statement runs on the default
        /// connection.
        /// </summary>
        public int SetDataSet1(string pSQLstr) {
            BypassCrossDomain();
            return this.SetDataSet3(pSQLstr, "");
        }

        /// <summary>
        /// Returns ExecuteNonQuery's count: rows affected by INSERT, UPDATE and DELETE statements
        /// summed across the batch, or -1 when there are none or SET NOCOUNT ON hides them. An
        /// UPDATE touching 3 rows followed by a DELETE removing 2 returns 5.
        /// </summary>
        public int SetDataSet2(string pSQLstr, List<Structs.DBParam> pParameters) {
            try {
                BypassCrossDomain();
                SqlConnection conn = Utils.newConnection();
                conn.Open();
                SqlCommand comm = new SqlCommand(pSQLstr, conn) {   CommandTimeout = 0   };
                foreach (Structs.DBParam param in pParameters) {
                    comm.Parameters.Add(param.Name, param.DBType).Value = param.Value;
                }
                int result = comm.ExecuteNonQuery();
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Uses the same connection choice as GetDataSet3: a null or empty pSharedDBName means
        /// Utils.newConnection(), and anything else names a database for
        /// newSharedContactsConnection.
        /// </summary>
        public int SetDataSet3(string pSQLstr, string pSharedDBName) {
            try {
                BypassCrossDomain();
                SqlConnection conn;
                if (String.IsNullOrEmpty(pSharedDBName)) {
                    conn = Utils.newConnection();
                }
                else {
                    conn = Utils.newSharedContactsConnection(pSharedDBName);
                }
                conn.Open();
                SqlCommand comm = new SqlCommand(pSQLstr,conn) {   CommandTimeout = 0   };
                // pSQLstr runs exactly as given, since no parameters are attached in this
                // overload.
                int result = comm.ExecuteNonQuery();
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Only the Initial Catalog, or its Database synonym, is read from pConnectionString.
        /// "Server=x;Database=Sales" leads to newSharedContactsConnection("Sales"). A string
        /// without either keyword passes on an empty InitialCatalog, and a malformed string makes
        /// the builder throw ArgumentException, which the catch below does not wrap.
        /// </summary>
        public int SetDatabaseDataSet(string pSQLstr, string pConnectionString) {
            try {
                BypassCrossDomain();
                // Only the database that the caller's connection string names is taken: the
                // connection stays on this service's own server, with its own credentials.
                SqlConnection conn = Utils.newSharedContactsConnection(new SqlConnectionStringBuilder(pConnectionString).InitialCatalog);
                conn.Open();
                SqlCommand comm = new SqlCommand(pSQLstr,conn) {   CommandTimeout = 0   };
                // The count follows the same ExecuteNonQuery rules as SetDataSet2, including -1
                // for statements that affect no rows count.
                int result = comm.ExecuteNonQuery();
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Runs a parameterless stored procedure for its side effects. A procedure that sets
        /// NOCOUNT ON returns -1 however many rows it changed.
        /// </summary>
        public int SetDataSetStoredProcedure1(string pName) {
            try {
                BypassCrossDomain();
                SqlConnection conn = Utils.newConnection();
                conn.Open();
                SqlCommand comm = new SqlCommand(pName, conn) { CommandTimeout = 0, CommandType = CommandType.StoredProcedure };
                int result = comm.ExecuteNonQuery();
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Binds parameters by name as GetDataSetStoredProcedure2 does. OUTPUT values are lost
        /// because every parameter stays Input; only the affected-row count comes back.
        /// </summary>
        public int SetDataSetStoredProcedure2(string pName, List<Structs.DBParam> pParameters) {
            try {
                BypassCrossDomain();
                SqlConnection conn = Utils.newConnection();
                conn.Open();
                SqlCommand comm = new SqlCommand(pName,conn) {   CommandTimeout = 0   };
                comm.CommandType = CommandType.StoredProcedure;
                foreach (Structs.DBParam param in pParameters) {
                    comm.Parameters.Add(param.Name, param.DBType).Value = param.Value;
                }
                int result = comm.ExecuteNonQuery();
                conn.Close();
                return result;
            }
            catch (ApplicationException oEx) {
                throw new FaultException < ApplicationException >
                    (oEx, new FaultReason(oEx.Message),new FaultCode("Sender"));
            }
        }

        #region AccountRates

        /// <summary>
        /// The address is a string literal in code, so changing it takes a rebuild and redeploy
        /// rather than a configuration edit.
        /// </summary>
        public string GetSupportEmail() {
            try {
                BypassCrossDomain();
                return "support@helpdesk.example";
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// As a WCF ref parameter, pAccount travels in the request and is serialized back in the
        /// response. Changes InsertRate makes to the object reach the caller along with the bool.
        /// </summary>
        public bool InsertAccountRates(ref SdhAccountRates pAccount, Structs.AccountRatesInfo pRateInfo) {
            try {
                BypassCrossDomain();
                return pAccount.InsertRate(pRateInfo);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// pAccount is not ref, so any change RateOnAccount makes to this deserialized copy is
        /// discarded when the call ends; only the bool returns to the caller.
        /// </summary>
        public bool RateOnAccount(SdhAccountRates pAccount, int pRateNameID) {
            try {
                BypassCrossDomain();
                return pAccount.RateOnAccount(pRateNameID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// A static call keyed only by account ID, so the caller needs no SdhAccountRates object.
        /// What the returned bool means is decided inside SdhAccountRates.
        /// </summary>
        public bool DeleteAllRatesFromAccount(int pAccountID) {
            try {
                BypassCrossDomain();
                return SdhAccountRates.DeleteAllRatesFromAccount(pAccountID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Being ref, pAccount comes back to the caller in the state RemoveRate left it.
        /// </summary>
        public bool RemoveAccountRate(ref SdhAccountRates pAccount, int pRateNameID) {
            try {
                BypassCrossDomain();
                return pAccount.RemoveRate(pRateNameID);
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Each call gets a fresh service instance, so state carried across InsertAccountRates,
        /// RemoveAccountRate and this Save lives only in the SdhAccountRates object the caller
        /// passes back and forth. Save persists whatever that object holds when it arrives.
        /// </summary>
        public bool SaveAccountRates(ref SdhAccountRates pAccountRates) {
            try {
                BypassCrossDomain();
                return pAccountRates.Save();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }

        /// <summary>
        /// Takes no input and returns nothing; all the work happens in the static
        /// SdhAccountRates.FixAgentRates. Only an ApplicationException it throws is turned into a
        /// fault.
        /// </summary>
        public void FixAgentRates() {
            try {
                BypassCrossDomain();
                SdhAccountRates.FixAgentRates();
            } catch (ApplicationException oEx) {
                throw new FaultException<ApplicationException>
                    (oEx, new FaultReason(oEx.Message), new FaultCode("Sender"));
            }
        }


        #endregion
        


    }
}
