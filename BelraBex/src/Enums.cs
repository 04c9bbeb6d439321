/*
 * Holds, as enums nested in one serializable partial class, the fixed codes the program stores and
 * compares: reservation, payment, expense, contact and account codes, report and invoice options,
 * and channel IDs. Callers reach each enum through the type name, as Enums.PaymentTypeConsts.Cash.
 * The Enums.Sdh and Enums.Sdl parts of the same class build some of their enums from values here
 * (PaymentTypeConsts, ProductTypeTypes), so renumbering a member here renumbers theirs too.
 * Several enums give one code two names, and several reuse a name with a different number in
 * another enum, so a stored code has to be read through the enum it was stored under.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace BelraBex
{
    [Serializable]
    public partial class Enums
    {
        /// <summary>
        /// Takes no action and sets nothing. The nested enums are reached through the type name,
        /// not through an instance.
        /// </summary>
        public Enums()
        {
        }

        public enum KeyType
        {
            Data = 0,
            Sequence = 1,
            AutoInc = 2,
        }

        public enum KeyCardUserGroups
        {
            Regular_Guest = 1
        }

        /// <summary>
        /// None is 0, so a KeyCardProviders field that is never set reads as None. The providers
        /// that follow take 1 to 4.
        /// </summary>
        public enum KeyCardProviders
        {
            None = 0,
            Salto = 1,
            Ving = 2,
            Adel = 3,
            Miwa = 4
        }

        /// <summary>
        /// Numbered 1 to 13 with no 0, so an unset DashboardItems value matches none of the names.
        /// </summary>
        public enum DashboardItems
        {
            AllReservations = 1,
            ArrivalsAndDepartures = 2,
            IncomeAnalysis = 3,
            Cashflow = 4,
            ProjectedIncome = 5,
            DepositAnalysis = 6,
            OccupancyAnalysis = 7,
            EmployeeTasksAnalysis = 8,
            OwnTasks = 9,
            BookingsAnalysis = 10,
            DailyManagementStats = 11,
            Revenue = 12,
            ManagementAlerts = 13
        }

        /// <summary>
        /// [Flags] lets members be joined with |. [EnumMember] on each member includes it when
        /// data-contract serialization writes the enum.
        /// </summary>
        [Flags]
        public enum ShAppTypes
        {
            /// <summary>
            /// ShTests is 0, and in a flags enum a 0 member is contained in every value, so
            /// HasFlag(ShTests) is true for any ShAppTypes.
            /// </summary>
            [EnumMember]
            ShTests = 0,
            /// <summary>
            /// LordaliaWeb BE
            /// </summary>
            [EnumMember]
            ShBOS = 1,
            /// <summary>
            /// Lordalia.dll
            /// </summary>
            [EnumMember]
            RES = 2,
            /// <summary>
            /// From ShBOS (1) up to POSAdmin (8192) each value doubles and holds one bit of its
            /// own, so these members can be joined with |; for example, RES | ShINT gives 18.
            /// </summary>
            [EnumMember]
            ShRESTORE = 4,
            [EnumMember]
            ShBANK = 8,
            /// <summary>
            /// PMS.dll
            /// </summary>
            [EnumMember]
            ShINT = 16,
            [EnumMember]
            DBMaint = 32,
            [EnumMember]
            ShCSales = 64,
            /// <summary>
            /// CMS BE
            /// </summary>
            [EnumMember]
            CMS = 128,
            /// <summary>
            /// CMS FE
            /// </summary>
            [EnumMember]
            CSS = 256,
            [EnumMember]
            ShServer = 512,
            [EnumMember]
            NB = 1024,
            /// <summary>
            /// Lordalia.dll
            /// </summary>
            [EnumMember]
            POS = 2048,
            [EnumMember]
            ShConvert = 4096,
            /// <summary>
            /// POSAdmin.exe
            /// </summary>
            [EnumMember]
            POSAdmin = 8192,
            /// <summary>
            /// SHServer
            /// </summary>
            [EnumMember]
            WCF = 8193,
            [EnumMember]
            ACC = 8194,
            [EnumMember]
            CRS = 8195,
            [EnumMember]
            WEB = 8196,
            [EnumMember]
            LITE = 8197,
            [EnumMember]
            TEL = 8198,
            [EnumMember]
            SMS = 8199,
            [EnumMember]
            POSI_P = 8200,
            [EnumMember]
            POSI_G = 8201,
            [EnumMember]
            POSI_O = 8202,
            [EnumMember]
            DEMO = 8203,
            [EnumMember]
            GOA = 8204,
            /// <summary>
            /// LordaliaInspur
            /// </summary>
            [EnumMember]
            POSAPP = 8205,
            [EnumMember]
            CHECKIN = 8206,
            [EnumMember]
            CHECKOUT = 8207,
            [EnumMember]
            EGUESS = 8208,
            [EnumMember]
            EPAY = 8209,
            [EnumMember]
            MJEST = 8210,
            [EnumMember]
            MPAY = 8211,
            [EnumMember]
            PAS = 8212,
            [EnumMember]
            SAGEONE = 8213,
            [EnumMember]
            GREVUE = 8214,
            [EnumMember]
            REM = 8215,
            [EnumMember]
            SCHAN = 8216,
            [EnumMember]
            SITE = 8217,
            [EnumMember]
            STAAH = 8218,
            [EnumMember]
            Trevpar = 8219,
            [EnumMember]
            eGuest = 8220,
            /// <summary>
            /// Lordalia.dll
            /// </summary>
            [EnumMember]
            eRes = 8221,
            [EnumMember]
            HW = 8222,
            [EnumMember]
            RM = 8223,
            [EnumMember]
            REP = 8224,
            [EnumMember]
            LordaliaWeb = 8225,
            [EnumMember]
            BPay = 8226,
        }

        [Serializable]
        public enum SkinTypes
        {
            Skin1 = 1
        }

        /// <summary>
        /// No values are given, so Rooms is 0 and each later name counts up by one, to Suppliers at
        /// 10. Inserting a name renumbers every name after it.
        /// </summary>
        public enum TableType
        {
            Rooms,
            OtherProducts,
            Tables,
            Contacts,
            Accounts,
            CRM,
            Conference,
            Employees,
            DatabaseActivities,
            StockControl,
            Suppliers
        }

        /// <summary>
        /// The Statuses of Waitlists
        /// </summary>
        public enum WaitListTypeConsts
        {
            /// <summary>
            /// Waitlist is 0 and None is 3, so a WaitListTypeConsts field that is never set reads
            /// as Waitlist, not None.
            /// </summary>
            Waitlist = 0,
            Quote = 1,
            Cancellation = 2,
            None = 3
        }

        /// <summary>
        /// These six codes match ReservationStatus in Enums.Sdh, which uses the same numbers 0 to 5
        /// and adds Cancelled at 7 and further codes up to 11 above them.
        /// </summary>
        public enum ReservationStatusConsts
        {
            Provisional = 0,
            Confirmed = 1,
            InHouse = 2,
            CheckedOut = 3,
            ActiveOut = 4,
            Blocked = 5
        }

        /// <summary>
        /// The first six codes repeat ReservationStatusConsts, so casting a status code to this
        /// enum keeps its name. Arrivals, StayOvers and Departures follow at 6, 7 and 8.
        /// </summary>
        public enum ReservationBreakdownType
        {
            Provisional = 0,
            Confirmed = 1,
            InHouse = 2,
            CheckedOut = 3,
            ActiveOut = 4,
            Blocked = 5,
            Arrivals = 6,
            StayOvers = 7,
            Departures = 8
        }

        public enum ReservationTypes
        {
            Normal = 0,
            Complimentary = 1,
            Special = 2,
            Staff = 3,
            Educational = 4
        }

        public enum GuestTypes
        {
            Adults = 0,
            Child1 = 1,
            Child2 = 2,
            Child3 = 3,
            Unit = 4,
        }

        /// <summary>
        /// Numbered 1 to 30, with gaps at 8, 15, 16 and 20. Enums.Sdh.ExpenseTypes reuses several
        /// of these codes under other names: 14, WriteOff here, is WriteOffs there, and 26,
        /// GratuityDebit here, is Gratuity there. The same stored code can therefore be read
        /// through either enum.
        /// </summary>
        public enum ExpenseTypeConsts
        {
            Purchases = 1,
            Commissions = 2,
            Promotions = 3,
            Staff = 4,
            Discount = 5,
            CommissionsPaid = 6,
            Refund = 7,
            DepositRefund = 9,
            RefundCash = 10,
            RefundCreditCard = 11,
            RefundBankTransfer = 12,
            RetainedCredit = 13,
            WriteOff = 14,
            GratuityPaidCash = 17,
            GratuityPaidCreditCard = 18,
            GratuityPaidBankTransfer = 19,
            DepositBalanceDue = 21,
            StaffSale = 22,
            Consumable = 23,
            CreditNoteSales = 24,
            StockTakeVariance = 25,
            GratuityDebit = 26,
            EmployeeCommissionPos = 27,
            EmployeeCommissionRes = 28,
            EmployeeCommissionConf = 29,
            BPay = 30,
        }

        public enum CreditCardTypeConsts
        {
            Unknown = 0,
            MasterCard = 1,
            Visa = 2,
            AmericanExpress = 3,
            DinersClub = 4,
            Discovery = 5
        }

        /// <summary>
        /// Customer, TravelAgent, TourOperator, IntTourOperator
        /// </summary>
        public enum ContactTypeConsts
        {
            /// <summary>
            /// TravelAgent 3, TourOperator 4, Company 5, Other 6, PCO 8 and IntTourOperator 10 have
            /// the same numbers in AccountTypeConsts, but the other names do not. Customer 1 and
            /// Employee 2 land on Venue and Patron there. DepositAccount is 11 here, which is
            /// Supplier there, while AccountTypeConsts puts its own DepositAccount at 12. So
            /// ContactTypeConsts.DepositAccount cast to AccountTypeConsts gives Supplier.
            /// </summary>
            Customer = 1,
            Employee = 2,
            TravelAgent = 3,
            TourOperator = 4,
            Company = 5,
            Other = 6,
            PCO = 8,
            IntTourOperator = 10,
            DepositAccount = 11
        }

        /// <summary>
        /// Each value is a single bit from 1 to 128, so several kinds fit in one int and can be
        /// tested with &amp;; for example, General | Address is 17. Without a [Flags] attribute,
        /// ToString of such a combination gives the number 17 rather than the names.
        /// </summary>
        public enum ContactDataTypes
        {
            General = 1,
            Employee = 2,
            Family = 4,
            CommHist = 8,
            Address = 16,
            Profile = 32,
            Interest = 64,
            Tasks = 128
        }

        /// <summary>
        /// A [Flags] enum of single bits. Email | PhoneCell is 17, and ToString of it gives Email,
        /// PhoneCell.
        /// </summary>
        [Flags]
        public enum CommunicationType
        {
            Email = 1,
            Mail = 2,
            PhoneHome = 4,
            PhoneWork = 8,
            PhoneCell = 16,
            Fax = 32
        }

        /// <summary>
        /// Numbered from 0 and unrelated to AccountTypeConsts: TravelAgent is 0 here and 3 there. A
        /// cast between the two changes the meaning of the value.
        /// </summary>
        public enum AccountType
        {
            TravelAgent = 0,
            TourOperator = 1,
            IntTourOperator = 2,
            CorporateCompany = 3,
            InternetChannelOrWebsitePortal = 4
        }

        /// <summary>
        /// The Accounting Types
        /// </summary>
        public enum AccountTypeConsts
        {
            Venue = 1,
            Patron = 2,
            TravelAgent = 3,
            TourOperator = 4,
            Company = 5,
            Other = 6,
            Staff = 7,
            PCO = 8,
            Portal_Channel = 9,
            IntTourOperator = 10,
            Supplier = 11,
            DepositAccount = 12
        }

        public enum AccountingSystem
        {
            Other = 0,
            SageOneAccounting = 1,
            Xero = 2,
            Evolution = 3
        }

        /// <summary>
        /// The Product Types
        /// </summary>
        public enum ProductConsts
        {
            /// <summary>
            /// Fixed product IDs 1 to 3. Enums.Sdh.Products continues them with NoShow at 4.
            /// </summary>
            Unallocated = 1,
            GratuityDebit = 2,
            CancellationFee = 3,
        }

        /// <summary>
        /// The Product Types
        /// </summary>
        public enum ProductTypeConsts
        {
            System = 1,
            Gratuity = 2,
            SellingOptions = 3
        }

        /// <summary>
        /// Has the same numbers as typeType. Enums.Sdh.ProdTypeTypes takes IsAccommodation (0) as
        /// its Accommodation and adds codes 3 to 6 after IsConference.
        /// </summary>
        public enum ProductTypeTypes
        {
            IsAccommodation = 0,
            NonAccommodation = 1,
            IsConference = 2,
        }

        public enum typeType
        {
            Accommodation = 0,
            NonAccommodation = 1,
            ConferenceSetup = 2
        }

        /// <summary>
        /// The Payment Types
        /// </summary>
        public enum PaymentTypeConsts
        {
            /// <summary>
            /// Codes 1 to 23, with no 6 and no 10. Enums.Sdh.PaymentTypes and Enums.Sdl.PaymentType
            /// take several of their values from here, such as Cash 1, InternetCC 12 as Online_CC
            /// and PayOut 20 as PayOut and CashOut. Renumbering a member here changes those enums
            /// too.
            /// </summary>
            Cash = 1,
            CreditCard = 2,
            Cheque = 3,
            BankTransfer = 4,
            PostalOrder = 5,
            DebitCard = 7,
            InternetTransfer = 8,
            Transfer = 9,
            VCSPayment = 11,
            InternetCC = 12,
            Payment = 13,
            ForexCash = 14,
            ForexTravellersCheques = 15,
            Change = 16,
            mPay = 17,
            ePay = 18,
            PayNow = 19,
            PayOut = 20,
            PayGate = 21,
            Zapper = 22,
            Bidvest = 23
        }

        public enum BankswitchType
        {
            Unknown = 0,
            VCS = 2,
            PayNow = 3
        }

        public enum PayBayTransactionType
        {
            Sale = 1,
            Refund = 2,
            Reversal = 3,
            Reconciliation = 4
        }

        public enum MeasurementTypes
        {
            Unit = 0,
            Volume = 1,
            Weight = 2
        }

        /// <summary>
        /// Unspecified is 0 and the rest count up to Refund at 6, so an unset field reads as
        /// Unspecified.
        /// </summary>
        public enum TransType
        {
            Unspecified,
            Charge,
            Pay,
            Expense,
            Invoice,
            Reservation,
            Refund,
        }

        public enum invType
        {
            proforma = 1,
            invoice = 2,
            depositproforma = 3,
        }

        public enum transactionType
        {
            Reservations = 0,
            Accounts = 1,
            CasualSales = 3,
        }

        /// <summary>
        /// Income is 0, Expense 1, OpenBalance 2 and Unknown 3. A name added before Unknown would
        /// change Unknown's number.
        /// </summary>
        public enum TransactionTypes
        {
            Income,
            Expense,
            OpenBalance,
            // Set before Load, which replaces it (WEBHOST)
            Unknown,
        }

        public enum debtTypes
        {
            Unspecified = 0,
            Debtor = 1,
            GuestDebtor = 2,
            ProvisionalRes = 3,
            ConfirmedRes = 4,
            InhouseRes = 5,
            ActiveOutRes = 6
        }

        public enum functions
        {
            Unspecified = 0,
            Inhouse = 2,
            Provisional = 3,
            Confirmed = 4,
            Activeout = 5
        }

        public enum cashFlowTypes
        {
            CommPaid = 0,
            CommWriteOff = 1,
            PayRec = 2,
            DepRec = 3,
            Refunds = 4,
            UnpaidTips = 5,
            Tips = 6,
            RetainedTips = 7,
        }

        /// <summary>
        /// sales is 0, levies 1, expenses 2, reversals 3 and payments 4, counted in the order
        /// written.
        /// </summary>
        public enum incomeTypes
        {
            sales, levies, expenses, reversals, payments
        }

        /// <summary>
        /// No numbers are given, so created is 0 and each name counts up by one in the order
        /// written, to BookingsAndCancellations at 22. A name inserted anywhere but the end
        /// renumbers every report after it.
        /// </summary>
        public enum repType
        {
            created, cancelled, current, DetailedCancelledReservations, PaxList, AvailabilityByProductType,
            ReservationsByProductType, DoubleBookings, NowShow, GroupPaxList, CancelledPercentage, IncomeByRoom
            , AvailabilityByProduct, MealPlan, CateringForecast, QuoteEmails, Quotes, ReservationContact, RoomTypeHF
            , ThreeMonthForecast, GuestOnlineComments, PayPercentage, BookingsAndCancellations
        }

        /// <summary>
        ///     Ageing for account
        /// </summary>
        public enum totAgeing
        {
            /// <summary>
            /// current is 0 and balance is 6. AgeingDays uses some of the same names with other
            /// numbers (days30 is 2 here and 1 there), so a value cast from one enum to the other
            /// lands on a different bucket.
            /// </summary>
            current = 0,
            days7 = 1,
            days30 = 2,
            days60 = 3,
            days90 = 4,
            days120 = 5,
            balance = 6
        }

        public enum ShProductTypeGrading
        {
            Doubles = 0,
            Twins = 1,
            Units = 2,
            Singles = 3,
            Suites = 4,
            SpecialSuites = 5,
        }

        public enum ShConfSetupTypes
        {
            RunOrder = 1,
            Setup = 2,
            Technical = 3,
            Flowers = 4,
            Staff = 5,
            Linen = 6,
            Catering = 7,
            Bar = 8,
            Special = 9,
            Other = 10,
            Dietary = 11,
        }

        /// <summary>
        /// Each export type is its own bit, from 1 to 16, so Debtors | Sales is 6 and all five
        /// together make 31.
        /// </summary>
        public enum ShExportTypes
        {
            Creditors = 1,
            Debtors = 2,
            Sales = 4,
            Receipts = 8,
            CasualSales = 16
        }

        public enum InvoiceFormat
        {
            Version5Docs = 1,
            NewTemplates = 2,
            HTML = 3,
            PDF = 4,
        }

        /// <summary>
        /// The codes are fixed and not contiguous. Each name carries its own explicit number, so
        /// reordering the lines changes no value.
        /// </summary>
        public enum BDCRoomTypeCodes
        {
            Apartment = 1,
            Quadruple = 4,
            Suite = 5,
            Triple = 7,
            Twin = 8,
            Double = 9,
            Single = 10,
            Studio = 12,
            Family = 13,
            Dormitory_room = 25,
            Bed_in_Dormitory = 26,
            Bungalow = 27,
            Chalet = 28,
            Holiday_home = 29,
            Villa = 31,
            Mobile_home = 32,
            Tent = 33,
        }

        /// <summary>
        /// All is 0, Charges 1, Levies 2, Expenses 3, Payments 4 and Reversals 5. ReversalTypes
        /// gives its four matching names the same numbers 0 to 3, so a cast between the two enums
        /// keeps All, Charges, Levies and Expenses.
        /// </summary>
        public enum MonthEndFilter
        {
            All, Charges, Levies, Expenses, Payments, Reversals
        }

        /// <summary>
        /// Reservations, ChangeReservation and ReverseTransaction below are second names for codes
        /// 1 and 3, not new categories. Where one value has several names, Enum.ToString and
        /// Enum.GetName may return any of them, so text made from a category code is not a stable
        /// key.
        /// </summary>
        public enum ActivityCategory
        {
            Reservation = 1,
            System = 2,
            Transaction = 3,
            Contact = 4,
            Invoice = 5,
            POS = 6,
            Conference = 7,
            Stock = 8,
            Rates = 9,
            Account = 10,
            Reviews = 11,
            // The cash-up's categories (SharedUtils SuhCashUp)
            CASHUP = 12,
            CASHUP_POSTINGS = 13,
            // The Web API's names (WEBHOST)
            Reservations = Reservation,
            ChangeReservation = Reservation,
            ReverseTransaction = Transaction
        }

        public enum OperatorType
        {
            Lookup,// Is the only storable operator
            Int,
            Float,
            String,
            Date,
            Boolean,
            Profile
        }

        public enum ValueOption
        {
            NoValues = 0,
            UserValue = 1,
            DateValue = 2,
            BooleanValues = 3,
            LookupValues = 4,
            SearchValues = 5,
            ProfileValues = 6
        }

        public enum ReservationStatsReportType
        {
            ForwardBookingsAgainstLastYearActuals = 0,
            VarianceSummary = 1,
            BookingsByStatus = 2,
            BookingsByStatusDetail = 3
        }

        /// <summary>
        /// Theses types are used to differenceate report filters.
        /// </summary>
        public enum ReportFilter
        {
            /// <summary>
            /// All is 0 and the rest count up from 1 in the order written, ending at Stock 10.
            /// </summary>
            All = 0, Custom, Reservations, FrontDesk, Accounting, Debtors, Deposits, MonthEnd, Company, CompanyDebtors, Stock
        }

        public enum RecurrenceType
        { Daily = 1, Weekly = 2, Monthly = 3, Yearly = 4 }

        public enum ChargePackageExtrasOn
        {
            AccomConference = 0,
            Accommodation = 1,
            Conference = 2
        }

        /// <summary>
        /// A [Flags] set of single bits: FrontDesk | DayEnd is 34, and all six options together
        /// make 63.
        /// </summary>
        [Flags]
        public enum ReplicateOptions
        {
            [EnumMember]
            SetupAdmin = 1,
            [EnumMember]
            FrontDesk = 2,
            [EnumMember]
            Reservations = 4,
            [EnumMember]
            StockControl = 8,
            [EnumMember]
            Accounting = 16,
            [EnumMember]
            DayEnd = 32,
        }

        /// <summary>
        /// Guest is 1 and the others follow at 2, 3 and 4, so no name has 0.
        /// </summary>
        public enum InvResp
        {
            Guest = 1,
            Account,
            OtherGuest,
            Group
        }
        public enum DefaultTerminalNo
        {
            Acc = 1,
            Conf,
            POSAdmin
        }

        /// <summary>
        /// Accommodation is 1 and Internet 4 in this [Flags] enum, while SalesDepartments below
        /// numbers Accommodation 6 and has no Internet. Only Conference has the same value, 2, in
        /// both.
        /// </summary>
        [Flags]
        public enum SalesDepartment
        {
            [EnumMember]
            Accommodation = 1,
            [EnumMember]
            Conference = 2,
            [EnumMember]
            Internet = 4,
        }

        public enum SalesDepartments
        {
            Conference = 2,
            OwnWebsite = 3,
            Restaurant = 4,
            HouseKeeping = 5,
            Accommodation = 6
        }

        public enum deleteType
        {
            Reservation = 0,
            Quote = 1,
            QuoteConf = 2,
        }
        /// <summary>
        /// ApplyRate is 1 and the rest follow to BuyProdCatGetDiscPerc at 7. BuyGetDiscount is 3
        /// here, while ModifierRuleType numbers its own BuyGetDiscount 4.
        /// </summary>
        public enum POSRateRuleType
        {
            ApplyRate = 1,
            BuyGetFree,
            BuyGetDiscount,
            BuyGetFreeProduct,
            BuyCatGetDiscPerc,
            BuyCatGetDisc,
            BuyProdCatGetDiscPerc
        }

        public enum PosTableType
        {
            SitDown = 0,
            InHouse = 1,
            CasualSale = 2,
            TakeOut = 3,
            Delivery = 4
        }

        public enum SuReservationAnalysisReportType
        {
            BookedBy = 0, BusinessSource = 1, Nationality = 2
        }

        public enum FennolioTransactionReportName
        {
            Transaction = 0,
            POSRevenue = 1,
            RateOccupancy = 2,
            IncomeBySalesType = 3,
            CashFlowForecast = 4,
            ManageByDept = 5
        }

        public enum DiscountReasons
        {
            ZapperVoucher = 1
        }

        public enum SecurityCategoryTypes
        {
            Functions = 1, Tables = 2, Reports = 3
        }

        public enum CashDenominationType
        {
            Note = 1, Coin = 2
        }
        /// <summary>
        /// Single bits from 1 to 16 without a [Flags] attribute, so ContactDetails | RateDetails is
        /// 24, and ToString of it gives the number.
        /// </summary>
        public enum DataTypes
        {
            General = 1,
            BankDetails = 2,
            Contacts = 4,
            ContactDetails = 8,
            RateDetails = 16,
        }

        public enum DataTables
        {
            User = 1,
            ReservationReason = 2,
            MarketCategory = 3,
            CustomDocument = 4,
            ReservationText3 = 5
        }

        /// <summary>
        /// Single bits: ID | Visible is 9, and Main | Required | Visible is 14.
        /// </summary>
        public enum ColumnFlag
        {
            ID = 1,
            Main = 2,
            Required = 4,
            Visible = 8
        }

        public enum NoteEntityStatusTypes
        {
            Completed,
            New,
            OverdueSingle,
            OverdueGroup,
        }

        /// <summary>
        /// None is 3, between Company and Quote, so an unset NoteEntity reads as Reservation, not
        /// None.
        /// </summary>
        public enum NoteEntity
        {
            Reservation,
            Contact,
            Company,
            None,
            Quote,
            User,
            EmployeeGroups,
        }

        /// <summary>
        /// None is 5, after Last, so an unset OffsetType reads as First.
        /// </summary>
        public enum OffsetType
        {
            First,
            Second,
            Third,
            Forth,
            Last,
            None
        }

        /// <summary>
        /// Sunday is 0 and Saturday 6, the same numbering as System.DayOfWeek, so a cast between
        /// the two keeps the day.
        /// </summary>
        public enum DayType
        {
            Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday
        }

        public enum LevyAmountTypes
        {
            Percentage = 1,
            perUnit = 2
        }

        public enum GLType
        {
            Product = 1,
            Levy = 2,
            PaymentType = 3,
            ExpenseType = 4,
        }

        public enum LevyRateTypeEnum
        {
            DeductLevyFromRatePrice = 1,
            DeductAllFromRatePrice = 2,
            AddToRatePrice = 3,
        }

        public enum ModifierRuleType
        {
            FirstFree = 1,
            MaxOrder = 2,
            MaxOrderPerGroup = 3,
            BuyGetDiscount = 4,
            BuyGetDiscountPerc = 5
        }

        public enum RateConsts
        {
            standard = 0,
            rates = 1,
            packages = 2,
            internet = 3,
            all = 4
        }

        public enum RateNameIDConsts
        {
            Custom = 1
        }

        public enum RateTypeConsts
        {
            perUnit = 0,
            perPerson = 1,
            Sliding = 2
        }

        public enum RoundOption
        {
            None = 0,
            Whole = 1,
            Tenth = 10
        }

        public enum SdlDBName
        {
            MSSQL,
            Access,
        }

        public enum ESDDevice
        {
            SignetPlus = 1,
            InspurIS100 = 2,
        }

        public enum CMSCalendarViews
        {
            Month, Week, Day
        }

        /// <summary>
        /// Each value equals the number its name spells, from 15 to 120, so the int value can be
        /// used as that number directly. None is 0.
        /// </summary>
        public enum BookingIntervals
        {
            None = 0,
            Fifteen = 15,
            Thirty = 30,
            FortyFive = 45,
            Sixty = 60,
            OneTwenty = 120
        }

        public enum ReversalTypes
        {
            All = 0, Charges = 1, Levies = 2, Expenses = 3
        }

        public enum InvoiceSummarise
        {
            None,
            DayPrice,
            CategoryPrice,
            Single,
            CategoryOnly,
            ProductPrice,
            Day
        }

        /// <summary>
        /// Numbered Guest 0 to PFDepositAcc 7 in the order written. The same names carry other
        /// numbers elsewhere: GroupSkinInvoiceType gives PFGuest 2 where this enum gives 3, and
        /// InvoiceTypeConsts uses 3 for GroupGuest. A cast between these enums changes the meaning
        /// of the value.
        /// </summary>
        public enum InvoiceType
        {
            Guest,
            Account,
            Custom,
            PFGuest,
            PFAccount,
            PFCustom,
            PFDeposit,
            PFDepositAcc,
        }

        public enum InvoiceTypeConsts
        {
            Guest = 0,
            Account = 1,
            AccountOnly = 2,
            GroupGuest = 3,
            GroupAccount = 4
        }

        /// <summary>
        /// ProFormaInvoice is 0 and the names count up to PaymentReceipt at 13. AccountStatement,
        /// ContactStatement and Payment are second names for 12, 11 and 13, so they add no new
        /// document types.
        /// </summary>
        public enum HTMLDocType
        {
            ProFormaInvoice,
            TaxInvoice,
            DepositInvoice,
            Waitlist,
            Quotation,
            CasualProFormaInvoice,
            CasualTaxInvoice,
            QuickQuote,
            AutomateDepositInvoice,
            SelfServiceCheckIn,
            Custom,
            GuestStatement,
            CompanyStatement,
            PaymentReceipt,
            // The Web API's names (WEBHOST)
            AccountStatement = CompanyStatement,
            ContactStatement = GuestStatement,
            Payment = PaymentReceipt
        }

        public enum GroupSkinInvoiceType
        {
            Guest, Account, PFGuest, PFAccount
        }

        public enum InvoiceDisplay
        {
            Transaction,
            Product,
            ProductType,
            Custom
        }

        public enum DepositDateType
        {
            FromResArrival = 0,
            FromResCreated = 1,
            FromFirstAccTransCaptured = 2,
            FromUserSelected = 3
        }

        public enum ReportType
        {
            AllOutstandingBalanceReport, OutstandingBalanceReport, ForeCastingGroupsReport
        }

        public enum ReportName
        {
            MonthlyMovement,
            MonthEndBalance,
            IncomeAnalysis,
            Cashflow,
            CashflowSummary,
            PostingSummary,
            AccountPostingSummary,
            GLReconciliation,
            GLMovement,
            TrialBalance,
        }

        /// <summary>
        /// DISPLAY is another name for Detailed (1), so a DISPLAY value compares equal to Detailed.
        /// </summary>
        public enum TransactionViewConsts
        {
            Summary = 0,
            Detailed = 1,
            Invoice = 2,
            // The Web API's name for the on-screen view (WEBHOST)
            DISPLAY = Detailed
        }

        /// <summary>
        /// Active is 0, so an unset TransactionStatus reads as Active.
        /// </summary>
        public enum TransactionStatus
        {
            Active = 0,
            InActive = 1,
            Reversed = 2,
            OnCreditNote = 3,
            Transferred = 4,
        }

        /// <summary>
        /// Yes shares 3 with Allowed, so a test for either name matches both.
        /// </summary>
        public enum StatusChangeAllowed
        {
            None = 0,
            CheckOut = 1,
            ActiveOut = 2,
            Allowed = 3,
            Yes = Allowed // the Web API's name (WEBHOST)
        }

        public enum TypeSelectionConsts
        {
            Product,
            ProductType,
            PaymentType,
            ExpenseType,
            Levy,
        }

        /// <summary>
        /// Channel IDs are fixed and not contiguous, and the line order is not the numeric order
        /// (Sabre 493 follows TripAdvisor 494). BookingDotComBasicExtranet is a second name for 84,
        /// so Enum.ToString on 84 may give either name.
        /// </summary>
        public enum ChannelID
        {
            Lordalia = 1,
            In1 = 11,
            eRes = 12,
            Staah = 42,
            SiteMinder = 52,
            BookVenues = 73,
            Lite = 76,
            BookingCom = 84,
            NBridge = 156,
            Expedia = 157,
            Agoda = 293,
            TripAdvisor = 494,
            Sabre = 493,
            MyAllocator = 492,
            TravelBook = 495,
            HostelWorld = 512,
            BookingDotComBasicExtranet = BookingCom // the Web API's name (WEBHOST)
        }
        /// <summary>
        /// These are the values a BComReports object carries in ReportType. They are numbered 1 to
        /// 4 with no 0, so an unset value matches no name.
        /// </summary>
        public enum BookingComReportType
        {
            CCInvalid = 1,
            StayChanged = 2,
            NoShow = 3,
            CancelDueToInvalidCC = 4
        }

        public enum ReportAccountingType
        {
            MonthEnd = 1,
            DayEnd = 2,
            CloseAndPost = 3
        }

        public enum PaymentDeviceModel
        {
            D220S920 = 1,
            S300 = 2
        }

        public enum DateSelectionConsts
        {
            Effective = 0,
            Capture = 1
        }

        public enum AgeingDays
        {
            current = 0,
            days30 = 1,
            days60 = 2,
            days90plus = 3,
            unallocPayments = 4,
            totalDue = 5
        }

        /// <summary>
        /// Numbered from 3, so no name here has 0, 1 or 2, and an unset value matches none of them.
        /// </summary>
        public enum TaskStatusesConsts
        {
            Pending = 3,
            Completed = 4,
            Cancelled = 5
        }

        public enum AutomateTransConsts
        {
            None = 0,
            Always = 1,
            DayEnd = 2
        }

        public enum TellephoneInterfaces
        {
            TellTrace = 0
        }

        public enum MealCategoryTimes
        {
            Breakfast = 1,
            Lunch = 2,
            Dinner = 3
        }

        public enum PurchaseOrderIndicator
        {
            NotCompleted = 0,
            PartialDelivery = 1,
            Completed = 2,
            Cancelled = 3
        }

        /// <summary>
        /// None is -1 rather than 0, so an unset BackupSetting matches no member. The periods take
        /// 1 to 3.
        /// </summary>
        public enum BackupSetting
        {
            None = -1,
            SevenDays = 1,
            FourteenDays = 2,
            ThirtyDays = 3
        }

        public enum FTPFileType
        {
            Backup = 0,
            Download = 1,
            Other = 2,
            Documentation = 3
        }

        public enum Environment
        {
            Local = 1,
            Demo = 2,
            Debug = 3,
            Live = 4
        }

        /// <summary>
        /// How a kind of invoice line (conference, accommodation, extras, payments) is summarised:
        /// the Conf/Accom/NonAccom/PayExp SummariseBy settings of ConfInvoiceSetupClass. A
        /// negative value summarises by package, as BookmarkClass tests it.
        /// </summary>
        public enum InvoiceSummariseConsts
        {
            SummariseByPackage = -1,
            NoSummary = 0,
            Detailed = 1,
            DescriptionOnly = 2,
            PeriodOnly = 3,
            Total = 4,
            CustomText = 5
        }

        /// <summary>
        /// The text an invoice line shows (the DisplayInvoiceLineAs settings of
        /// ConfInvoiceSetupClass); Original keeps the transaction's own text.
        /// </summary>
        public enum InvoiceLineTextConsts
        {
            Original = 0,
            Detailed = 1,
            ProdType = 2,
            PayType = 3,
            CustomText = 4
        }

        /// <summary>
        /// Numbers of the Word invoice templates (SdlVenueInfo.WordInvoiceTemplate, 1 to 6).
        /// Template 2 is the one laid out with the new invoice display.
        /// </summary>
        public enum WordInvoiceTemplateConstants
        {
            HotelBoutiqueSysarel = 2
        }

        /// <summary>
        /// Kinds of the specials a venue offers on its booking channels (SpecialID of the web
        /// service's SdChannelVenueSpecials). A package is special 18, the one that carries a rate
        /// name; the meal plan changes follow it.
        /// </summary>
        public enum SpecialID
        {
            Package = 18,
            MealPlanModPrice = 19,
            MealPlanModPercentage = 20
        }

        /// <summary>
        /// Cash-up postings that the accounting mapping stores under an ExpenseTypeID of their own.
        /// No expense type of ExpenseTypeConsts stands for them, so they take codes above that range.
        /// </summary>
        public enum PastelExpenseMapping
        {
            OpeningBalance = 101,
            CashMismatch = 102,
            ChangeIssued = 103,
            CashBack = 104,
            CashPickup = 105
        }

        /// <summary>
        /// The "LineType" of an accounting invoice line: 1 is a plain (non-inventory) item, as the
        /// other exports write it.
        /// </summary>
        public enum PastelAccountingLineType
        {
            Item = 1
        }

        /// <summary>
        /// Image indexes of the product tree. An index of 0 (none set) and the old beverage index 2
        /// are moved to these.
        /// </summary>
        public enum ImageIndex
        {
            Folder = 1,
            StandardProduct = 3,
            Beverage = 4
        }
    }
}
