namespace BelraBex
{
    /// <summary>
    /// Enums that the Sdh* classes read. Where a name matches a code that
    /// Enums.cs or SBase already fixes (ExpenseTypeConsts, ReservationStatusConsts,
    /// SBase.enumReservationStatus) it takes that code; the other codes follow
    /// after the known ones.
    /// </summary>
    public partial class Enums
    {
        /// <summary>SdTransactions.ExpenseTypeID codes, as int constants: callers compare them with the ID directly.</summary>
        public static class ExpenseTypes
        {
            public const int Commission = 2;
            public const int Staff = 4;
            public const int Discount = 5;
            public const int CommissionPaid = 6;
            public const int Refund = 7;
            public const int WriteOffs = 14;
            public const int CreditNoteSales = 24;
            public const int Gratuity = 26;
            public const int Travel = 31;
            public const int Tips = 32;
            public const int AccountSplit = 33;
            public const int BookingCommision = 34;
            public const int CancellationFee = 35;
            public const int CommissionPayments = 36;
            public const int CreditNote = 37;
            public const int CurrencyWriteOff = 38;
            public const int Disbursement = 39;
            public const int MaturityPayment = 40;
            public const int NewToDebtorInvoice = 41;
            public const int OverallDiscount = 42;
            public const int PosTipAccountsOnly = 43;
            public const int ReservationSplit = 44;
            public const int WrittenOffCommDeducted = 45;
            public const int CommissionCash = 46;
            public const int Online_Commission = 47;
            public const int Agent = 48;
            public const int DiscountExpense = 49;
            public const int Sundry = 50;
            public const int DebtCollection = 51;
            public const int Reimbursement = 52;
            public const int VoidTransaction = 53;
            public const int Levy = 54;
            public const int DiscountFee = 55;
            public const int DiscountSpend = 56;
            public const int Expense = 57;
            public const int GrvsInvoices = 58;
            public const int GuestRefund = 59;
            public const int ManagementFee = 60;
            public const int OtherDiscount = 61;
            public const int PettyCash = 62;
            public const int PurchaseOrders = 63;
            public const int RoomLevyDiscount = 64;
            public const int ServiceFee = 65;
            public const int TaxFee = 66;
            public const int TaxRefundFee = 67;
            public const int VarianceCharge = 68;
            public const int VarianceSpend = 69;
            // The cash-up and check-out names (CashupManagement, AllowCheckOut)
            public const int Refunded = Refund;
            public const int Pay_Out = 70;
            public const int Returned = 71;
        }

        /// <summary>The same ExpenseTypeID codes, under the name some callers use.</summary>
        public enum ExpenseType
        {
            Commission = ExpenseTypes.Commission,
            CommissionCash = ExpenseTypes.CommissionCash,
            Online_Commission = ExpenseTypes.Online_Commission,
            Agent = ExpenseTypes.Agent,
            DiscountExpense = ExpenseTypes.DiscountExpense,
            Sundry = ExpenseTypes.Sundry,
            CreditNoteSales = ExpenseTypes.CreditNoteSales,
            WriteOffs = ExpenseTypes.WriteOffs,
            VoidTransaction = ExpenseTypes.VoidTransaction,
            Levy = ExpenseTypes.Levy
        }

        /// <summary>Expense codes of employee account transactions.</summary>
        public enum EmployeeTransType
        {
            DebtCollection = ExpenseTypes.DebtCollection,
            Reimbursement = ExpenseTypes.Reimbursement
        }

        /// <summary>
        /// SdReservations.ReservationStatusID codes: 0-5 as ReservationStatusConsts, 7 cancelled as
        /// SBase.enumReservationStatus; the other names are the same codes under the words the
        /// callers use.
        /// </summary>
        public enum ReservationStatus
        {
            Provisional = 0,
            Option = Provisional,
            Reservation = Provisional,
            Confirmed = 1,
            Confirm = Confirmed,
            InHouse = 2,
            CheckedIn = InHouse,
            Arrived = InHouse,
            Active = InHouse,
            ActiveIn = InHouse,
            CheckedOut = 3,
            Departed = CheckedOut,
            ActiveOut = 4,
            Blocked = 5,
            BlockedRoom = Blocked,
            Cancelled = 7,
            Canceled = Cancelled,
            cancelled = Cancelled,
            Cancel_Deleted = Cancelled,
            NoShow = 8,
            Web = 9,
            Export = 10,
            Void = 11
        }

        /// <summary>
        /// Reservation codes shifted by Unknown, as product status changes compare them; a
        /// part-of-package line carries no reservation code.
        /// </summary>
        public enum ResStatusTypes
        {
            PartOfPackage = -1,
            Unknown = 0,
            Confirmed = 1,
            Checkedin = 2,
            Checkedout = 3
        }

        /// <summary>
        /// SxRateNameLevy.LevyRateType codes: 1 Normal, 2 Inclusive and 3 Advance Charge, as
        /// SdhTransactionGenerate's levy switch reads them; the others are numbered after them.
        /// </summary>
        public enum LevyRateTypes
        {
            Normal = 1,
            AdvanceCharge = 3,
            Rebate = 4,
            PerPerson = 5,
            SingleRateNoCount = 6,
            NotActive = 7,
            RateValueCommission = 8,
            CustomRateCommission = 9
        }

        /// <summary>
        /// SdTransactions.PaymentTypeID codes: the names that PaymentTypeConsts holds take its
        /// codes.
        /// </summary>
        public enum PaymentTypes
        {
            Cash = PaymentTypeConsts.Cash,
            CreditCard = PaymentTypeConsts.CreditCard,
            BankTransfer = PaymentTypeConsts.BankTransfer,
            Forex = PaymentTypeConsts.ForexCash,
            Change = PaymentTypeConsts.Change,
            Zapper = PaymentTypeConsts.Zapper,
            Room = 31,
            Kitchen,
            NewToInternetHold,
            ForexChanged,
            Refund,
            Variance,
            VarianceSpend,
            // The cash-up's names (CashupManagement)
            ReceivedTransferToAccount,
            ReceivedTransferToRoom,
            NormalTransfer = PaymentTypeConsts.Transfer,
            PayOut = PaymentTypeConsts.PayOut
        }

        /// <summary>Payment device kinds that SdlCache.GetPaymentDeviceType returns.</summary>
        public enum PaymentDeviceTypes
        {
            REPOS = 1,
            Super = 2
        }

        /// <summary>Edit codes of modifier rules (SxModifierRules).</summary>
        public enum ModifierRulesEditIDs
        {
            CopyWithReplace = 1,
            MarkUp = 2
        }

        /// <summary>SdReservations.ResTypeID codes beyond ReservationTypes.</summary>
        public enum ResTypes
        {
            ROOMBLOCK = 5
        }

        /// <summary>SdlProductTypes.ProductTypeType codes beyond ProductTypeTypes.</summary>
        public enum ProdTypeTypes
        {
            Accommodation = ProductTypeTypes.IsAccommodation,
            Entrances = 3,
            IsScaleProduct = 4,
            Food = 5,
            Package = 6
        }

        /// <summary>Fixed product IDs beyond ProductConsts.</summary>
        public enum Products
        {
            NoShow = 4
        }

        /// <summary>Rate type of a rate line that has none set.</summary>
        public enum SxRateType
        {
            RateType_NotSet = -1
        }

        /// <summary>Security function IDs that user rights are checked against.</summary>
        public enum Functions
        {
            CancelInvoice = 1,
            PositionMayCreditNoteInvoice = 2
        }

        /// <summary>Security task IDs that user rights are checked against.</summary>
        public enum Tasks
        {
            POSViewReversedTransactions = 3
        }
    }
}
