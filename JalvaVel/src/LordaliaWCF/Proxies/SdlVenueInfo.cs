namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlVenueInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlVenueInfo : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PromptCashupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowRatePDFField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WebSiteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressWorkCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TelFaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AddressWorkCntryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalProvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AddressPostalCntryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressWorkProvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TelBusinessField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressWorkCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyRegNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressWorkAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowCustomHeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string QuotationHeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WaitlistHeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LevyHeadingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProFormaHeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool WaitlistCancelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InvoiceHeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool InvoiceCancelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool QuotationCancelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ProFormaCancelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DepositCancelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool WaitlistBankingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool InvoiceBankingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool QuotationBankingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ProFormaBankingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DepositBankingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DepositHeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CancellationPolicyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CancellationPolicyConferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BankSwiftCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BankAccountNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BankBranchCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BankBranchNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BankNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BankAccountHolderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string QuotationMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WaitlistMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DepositMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProFormaMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InvoiceMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowSummaryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowSubTotalsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IndemnityTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PersonalInfoAuthTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MarketingAuthTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefaultCountryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CRSTimerSpeedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DepositDateTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GOSMsgCellNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GOATextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReportServersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PermitInHouseCheckedOutOnlyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PayGatePasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PastelExcludePaymentsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool Pastel_UseLiveSystemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CMSAutomateAccomChgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool GenerateAllDaysField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Enums.AutomateTransConsts AutomateTransField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SageUserNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SagePasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eGuestSurvPDWField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int eGuestSurvUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int EstIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ConfDepositDueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DepositDueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CancelReservationWithPaymentsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowInvoiceCancelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WatermarkImageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BrochureImageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MapImageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LogoImageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AutoMoveTempBookingsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ZapperCurrencyIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid ZapperKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid ZapperTokenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ZapperPortField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ZapperIPField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long ZapperSiteIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long ZapperMerchantIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PastelCompanyIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WaitlistFormatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int QuotationFormatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DepositFormatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int InvoiceFormatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProformaFormatField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WordWaitlistTemplateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WordQuotationTemplateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WordDepositTemplateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WordInvoiceTemplateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WordProformaTemplateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GDCCharacterField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BadDebtTaxCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int StandardAccommodationTaxCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ZeroRatedTaxCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LongStayTaxCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PrimaryTaxCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PastelCategoryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int YearEndField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExportPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Enums.SkinTypes SkinTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BDCReviewUserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AnniversaryEmailSubjectField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AnniversaryMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BirthdayEmailSubjectField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BirthdayMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PastelGuestControlAccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PastelDepositDescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PastelDepositCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PastelDebtorControlAccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PastelExludeSuppliersGRVsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PostSummaryTotalsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PostSummaryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IgnoreDatesOnCheckInAppSearchField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowCheckOutWithoutInvoiceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowCheckOutWithBalanceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllocateSupervisorPaymentsToWaiterField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CMSAutomateConfChgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AutoCancelReservationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VATRegNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Structs.POSRemoteRes POSRemoteResField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int InterfaceUserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowSMSWebserviceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ForceDayEndDaysField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CalendarDisplayField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefaultCMSCalenderViewField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReplicateOptionsSlave2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReplicateOptionsSlave1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReplicateOptionsMasterField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IDPrefixField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PayNowIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SingleGroupContactField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ActiveOutsInPOSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CommAutomateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowTransEditAnyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowTransReverseAnyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VenueTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ESDActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ServerNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool BOSinCMSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ManageByInvoiceControlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AccountingSystemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float DepositPercentageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float ConfDepositPercentageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SurveyManualControlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SurveyActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ActivateSurveyInterfaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ActivateMajesticInterfaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PromptReasonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContactDatabaseNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefaultConferenceRateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefaultReservationRateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DefaultRateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ActivateForeignCurrencyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TentativeTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AlternativeCurrencyNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CurrencySymbolField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TimeDepartField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TimeArriveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CMSTimeDepartField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CMSTimeArriveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReservationText4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReservationText3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReservationText2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReservationText1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContactText2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContactText1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Child3TextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Child2TextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Child1TextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long PayGateCompanyIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AccountIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CRSActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CRSAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DepositPackageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ProFormaPackageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool QuotationPackageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool InvoicePackageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool WaitlistPackageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EmailManagerField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefaultCountryID {
            get {
                return this.DefaultCountryIDField;
            }
            set {
                this.DefaultCountryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EmailManager {
            get {
                return this.EmailManagerField;
            }
            set {
                this.EmailManagerField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int VenueID {
            get {
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DepositPackage {
            get {
                return this.DepositPackageField;
            }
            set {
                this.DepositPackageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ProFormaPackage {
            get {
                return this.ProFormaPackageField;
            }
            set {
                this.ProFormaPackageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool QuotationPackage {
            get {
                return this.QuotationPackageField;
            }
            set {
                this.QuotationPackageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool InvoicePackage {
            get {
                return this.InvoicePackageField;
            }
            set {
                this.InvoicePackageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool WaitlistPackage {
            get {
                return this.WaitlistPackageField;
            }
            set {
                this.WaitlistPackageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CRSAddress {
            get {
                return this.CRSAddressField;
            }
            set {
                this.CRSAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CRSActive {
            get {
                return this.CRSActiveField;
            }
            set {
                this.CRSActiveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AccountID {
            get {
                return this.AccountIDField;
            }
            set {
                this.AccountIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long PayGateCompanyID {
            get {
                return this.PayGateCompanyIDField;
            }
            set {
                this.PayGateCompanyIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Child1Text {
            get {
                return this.Child1TextField;
            }
            set {
                this.Child1TextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Child2Text {
            get {
                return this.Child2TextField;
            }
            set {
                this.Child2TextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Child3Text {
            get {
                return this.Child3TextField;
            }
            set {
                this.Child3TextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactText1 {
            get {
                return this.ContactText1Field;
            }
            set {
                this.ContactText1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactText2 {
            get {
                return this.ContactText2Field;
            }
            set {
                this.ContactText2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReservationText1 {
            get {
                return this.ReservationText1Field;
            }
            set {
                this.ReservationText1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReservationText2 {
            get {
                return this.ReservationText2Field;
            }
            set {
                this.ReservationText2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReservationText3 {
            get {
                return this.ReservationText3Field;
            }
            set {
                this.ReservationText3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReservationText4 {
            get {
                return this.ReservationText4Field;
            }
            set {
                this.ReservationText4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CMSTimeArrive {
            get {
                return this.CMSTimeArriveField;
            }
            set {
                this.CMSTimeArriveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CMSTimeDepart {
            get {
                return this.CMSTimeDepartField;
            }
            set {
                this.CMSTimeDepartField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeArrive {
            get {
                return this.TimeArriveField;
            }
            set {
                this.TimeArriveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeDepart {
            get {
                return this.TimeDepartField;
            }
            set {
                this.TimeDepartField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrencySymbol {
            get {
                return this.CurrencySymbolField;
            }
            set {
                this.CurrencySymbolField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AlternativeCurrencyName {
            get {
                return this.AlternativeCurrencyNameField;
            }
            set {
                this.AlternativeCurrencyNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TentativeText {
            get {
                return this.TentativeTextField;
            }
            set {
                this.TentativeTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ActivateForeignCurrency {
            get {
                return this.ActivateForeignCurrencyField;
            }
            set {
                this.ActivateForeignCurrencyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefaultRateNameID {
            get {
                return this.DefaultRateNameIDField;
            }
            set {
                this.DefaultRateNameIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefaultReservationRateNameID {
            get {
                return this.DefaultReservationRateNameIDField;
            }
            set {
                this.DefaultReservationRateNameIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefaultConferenceRateNameID {
            get {
                return this.DefaultConferenceRateNameIDField;
            }
            set {
                this.DefaultConferenceRateNameIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactDatabaseName {
            get {
                return this.ContactDatabaseNameField;
            }
            set {
                this.ContactDatabaseNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PromptReason {
            get {
                return this.PromptReasonField;
            }
            set {
                this.PromptReasonField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SurveyActive {
            get {
                return this.SurveyActiveField;
            }
            set {
                this.SurveyActiveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ActivateSurveyInterface {
            get {
                return this.ActivateSurveyInterfaceField;
            }
            set {
                this.ActivateSurveyInterfaceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ActivateMajesticInterface {
            get {
                return this.ActivateMajesticInterfaceField;
            }
            set {
                this.ActivateMajesticInterfaceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SurveyManualControl {
            get {
                return this.SurveyManualControlField;
            }
            set {
                this.SurveyManualControlField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float ConfDepositPercentage {
            get {
                return this.ConfDepositPercentageField;
            }
            set {
                this.ConfDepositPercentageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float DepositPercentage {
            get {
                return this.DepositPercentageField;
            }
            set {
                this.DepositPercentageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AccountingSystem {
            get {
                return this.AccountingSystemField;
            }
            set {
                this.AccountingSystemField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ManageByInvoiceControl {
            get {
                return this.ManageByInvoiceControlField;
            }
            set {
                this.ManageByInvoiceControlField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool BOSinCMS {
            get {
                return this.BOSinCMSField;
            }
            set {
                this.BOSinCMSField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServerNo {
            get {
                return this.ServerNoField;
            }
            set {
                this.ServerNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ESDActive {
            get {
                return this.ESDActiveField;
            }
            set {
                this.ESDActiveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VenueType {
            get {
                return this.VenueTypeField;
            }
            set {
                this.VenueTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowTransReverseAny {
            get {
                return this.AllowTransReverseAnyField;
            }
            set {
                this.AllowTransReverseAnyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowTransEditAny {
            get {
                return this.AllowTransEditAnyField;
            }
            set {
                this.AllowTransEditAnyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CommAutomate {
            get {
                return this.CommAutomateField;
            }
            set {
                this.CommAutomateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ActiveOutsInPOS {
            get {
                return this.ActiveOutsInPOSField;
            }
            set {
                this.ActiveOutsInPOSField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SingleGroupContact {
            get {
                return this.SingleGroupContactField;
            }
            set {
                this.SingleGroupContactField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PayNowID {
            get {
                return this.PayNowIDField;
            }
            set {
                this.PayNowIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int IDPrefix {
            get {
                return this.IDPrefixField;
            }
            set {
                this.IDPrefixField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReplicateOptionsMaster {
            get {
                return this.ReplicateOptionsMasterField;
            }
            set {
                this.ReplicateOptionsMasterField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReplicateOptionsSlave1 {
            get {
                return this.ReplicateOptionsSlave1Field;
            }
            set {
                this.ReplicateOptionsSlave1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReplicateOptionsSlave2 {
            get {
                return this.ReplicateOptionsSlave2Field;
            }
            set {
                this.ReplicateOptionsSlave2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefaultCMSCalenderView {
            get {
                return this.DefaultCMSCalenderViewField;
            }
            set {
                this.DefaultCMSCalenderViewField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CalendarDisplay {
            get {
                return this.CalendarDisplayField;
            }
            set {
                this.CalendarDisplayField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ForceDayEndDays {
            get {
                return this.ForceDayEndDaysField;
            }
            set {
                this.ForceDayEndDaysField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowSMSWebservice {
            get {
                return this.AllowSMSWebserviceField;
            }
            set {
                this.AllowSMSWebserviceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int InterfaceUserID {
            get {
                return this.InterfaceUserIDField;
            }
            set {
                this.InterfaceUserIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Structs.POSRemoteRes POSRemoteRes {
            get {
                return this.POSRemoteResField;
            }
            set {
                this.POSRemoteResField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VATRegNo {
            get {
                return this.VATRegNoField;
            }
            set {
                this.VATRegNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AutoCancelReservations {
            get {
                return this.AutoCancelReservationsField;
            }
            set {
                this.AutoCancelReservationsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CMSAutomateConfChg {
            get {
                return this.CMSAutomateConfChgField;
            }
            set {
                this.CMSAutomateConfChgField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllocateSupervisorPaymentsToWaiter {
            get {
                return this.AllocateSupervisorPaymentsToWaiterField;
            }
            set {
                this.AllocateSupervisorPaymentsToWaiterField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowCheckOutWithBalance {
            get {
                return this.AllowCheckOutWithBalanceField;
            }
            set {
                this.AllowCheckOutWithBalanceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowCheckOutWithoutInvoice {
            get {
                return this.AllowCheckOutWithoutInvoiceField;
            }
            set {
                this.AllowCheckOutWithoutInvoiceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IgnoreDatesOnCheckInAppSearch {
            get {
                return this.IgnoreDatesOnCheckInAppSearchField;
            }
            set {
                this.IgnoreDatesOnCheckInAppSearchField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PostSummary {
            get {
                return this.PostSummaryField;
            }
            set {
                this.PostSummaryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PostSummaryTotals {
            get {
                return this.PostSummaryTotalsField;
            }
            set {
                this.PostSummaryTotalsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PastelExludeSuppliersGRVs {
            get {
                return this.PastelExludeSuppliersGRVsField;
            }
            set {
                this.PastelExludeSuppliersGRVsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PastelDebtorControlAccount {
            get {
                return this.PastelDebtorControlAccountField;
            }
            set {
                this.PastelDebtorControlAccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PastelDepositCode {
            get {
                return this.PastelDepositCodeField;
            }
            set {
                this.PastelDepositCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PastelDepositDescription {
            get {
                return this.PastelDepositDescriptionField;
            }
            set {
                this.PastelDepositDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PastelGuestControlAccount {
            get {
                return this.PastelGuestControlAccountField;
            }
            set {
                this.PastelGuestControlAccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BirthdayMessage {
            get {
                return this.BirthdayMessageField;
            }
            set {
                this.BirthdayMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BirthdayEmailSubject {
            get {
                return this.BirthdayEmailSubjectField;
            }
            set {
                this.BirthdayEmailSubjectField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AnniversaryMessage {
            get {
                return this.AnniversaryMessageField;
            }
            set {
                this.AnniversaryMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AnniversaryEmailSubject {
            get {
                return this.AnniversaryEmailSubjectField;
            }
            set {
                this.AnniversaryEmailSubjectField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BDCReviewUserID {
            get {
                return this.BDCReviewUserIDField;
            }
            set {
                this.BDCReviewUserIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Enums.SkinTypes SkinType {
            get {
                return this.SkinTypeField;
            }
            set {
                this.SkinTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExportPath {
            get {
                return this.ExportPathField;
            }
            set {
                this.ExportPathField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int YearEnd {
            get {
                return this.YearEndField;
            }
            set {
                this.YearEndField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PastelCategory {
            get {
                return this.PastelCategoryField;
            }
            set {
                this.PastelCategoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PrimaryTaxCode {
            get {
                return this.PrimaryTaxCodeField;
            }
            set {
                this.PrimaryTaxCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LongStayTaxCode {
            get {
                return this.LongStayTaxCodeField;
            }
            set {
                this.LongStayTaxCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ZeroRatedTaxCode {
            get {
                return this.ZeroRatedTaxCodeField;
            }
            set {
                this.ZeroRatedTaxCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int StandardAccommodationTaxCode {
            get {
                return this.StandardAccommodationTaxCodeField;
            }
            set {
                this.StandardAccommodationTaxCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BadDebtTaxCode {
            get {
                return this.BadDebtTaxCodeField;
            }
            set {
                this.BadDebtTaxCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GDCCharacter {
            get {
                return this.GDCCharacterField;
            }
            set {
                this.GDCCharacterField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WordProformaTemplate {
            get {
                return this.WordProformaTemplateField;
            }
            set {
                this.WordProformaTemplateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WordInvoiceTemplate {
            get {
                return this.WordInvoiceTemplateField;
            }
            set {
                this.WordInvoiceTemplateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WordDepositTemplate {
            get {
                return this.WordDepositTemplateField;
            }
            set {
                this.WordDepositTemplateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WordQuotationTemplate {
            get {
                return this.WordQuotationTemplateField;
            }
            set {
                this.WordQuotationTemplateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WordWaitlistTemplate {
            get {
                return this.WordWaitlistTemplateField;
            }
            set {
                this.WordWaitlistTemplateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProformaFormat {
            get {
                return this.ProformaFormatField;
            }
            set {
                this.ProformaFormatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int InvoiceFormat {
            get {
                return this.InvoiceFormatField;
            }
            set {
                this.InvoiceFormatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DepositFormat {
            get {
                return this.DepositFormatField;
            }
            set {
                this.DepositFormatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int QuotationFormat {
            get {
                return this.QuotationFormatField;
            }
            set {
                this.QuotationFormatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WaitlistFormat {
            get {
                return this.WaitlistFormatField;
            }
            set {
                this.WaitlistFormatField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PastelCompanyID {
            get {
                return this.PastelCompanyIDField;
            }
            set {
                this.PastelCompanyIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ZapperMerchantID {
            get {
                return this.ZapperMerchantIDField;
            }
            set {
                this.ZapperMerchantIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ZapperSiteID {
            get {
                return this.ZapperSiteIDField;
            }
            set {
                this.ZapperSiteIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ZapperIP {
            get {
                return this.ZapperIPField;
            }
            set {
                this.ZapperIPField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ZapperPort {
            get {
                return this.ZapperPortField;
            }
            set {
                this.ZapperPortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ZapperToken {
            get {
                return this.ZapperTokenField;
            }
            set {
                this.ZapperTokenField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid ZapperKey {
            get {
                return this.ZapperKeyField;
            }
            set {
                this.ZapperKeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ZapperCurrencyID {
            get {
                return this.ZapperCurrencyIDField;
            }
            set {
                this.ZapperCurrencyIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AutoMoveTempBookings {
            get {
                return this.AutoMoveTempBookingsField;
            }
            set {
                this.AutoMoveTempBookingsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LogoImageID {
            get {
                return this.LogoImageIDField;
            }
            set {
                this.LogoImageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MapImageID {
            get {
                return this.MapImageIDField;
            }
            set {
                this.MapImageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BrochureImageID {
            get {
                return this.BrochureImageIDField;
            }
            set {
                this.BrochureImageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WatermarkImageID {
            get {
                return this.WatermarkImageIDField;
            }
            set {
                this.WatermarkImageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowInvoiceCancel {
            get {
                return this.AllowInvoiceCancelField;
            }
            set {
                this.AllowInvoiceCancelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CancelReservationWithPayments {
            get {
                return this.CancelReservationWithPaymentsField;
            }
            set {
                this.CancelReservationWithPaymentsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DepositDue {
            get {
                return this.DepositDueField;
            }
            set {
                this.DepositDueField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ConfDepositDue {
            get {
                return this.ConfDepositDueField;
            }
            set {
                this.ConfDepositDueField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int EstID {
            get {
                return this.EstIDField;
            }
            set {
                this.EstIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int eGuestSurvUID {
            get {
                return this.eGuestSurvUIDField;
            }
            set {
                this.eGuestSurvUIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eGuestSurvPDW {
            get {
                return this.eGuestSurvPDWField;
            }
            set {
                this.eGuestSurvPDWField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SagePassword {
            get {
                return this.SagePasswordField;
            }
            set {
                this.SagePasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SageUserName {
            get {
                return this.SageUserNameField;
            }
            set {
                this.SageUserNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Enums.AutomateTransConsts AutomateTrans {
            get {
                return this.AutomateTransField;
            }
            set {
                this.AutomateTransField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GenerateAllDays {
            get {
                return this.GenerateAllDaysField;
            }
            set {
                this.GenerateAllDaysField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CMSAutomateAccomChg {
            get {
                return this.CMSAutomateAccomChgField;
            }
            set {
                this.CMSAutomateAccomChgField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Pastel_UseLiveSystem {
            get {
                return this.Pastel_UseLiveSystemField;
            }
            set {
                this.Pastel_UseLiveSystemField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PastelExcludePayments {
            get {
                return this.PastelExcludePaymentsField;
            }
            set {
                this.PastelExcludePaymentsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PayGatePassword {
            get {
                return this.PayGatePasswordField;
            }
            set {
                this.PayGatePasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PermitInHouseCheckedOutOnly {
            get {
                return this.PermitInHouseCheckedOutOnlyField;
            }
            set {
                this.PermitInHouseCheckedOutOnlyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReportServers {
            get {
                return this.ReportServersField;
            }
            set {
                this.ReportServersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GOAText {
            get {
                return this.GOATextField;
            }
            set {
                this.GOATextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GOSMsgCellNo {
            get {
                return this.GOSMsgCellNoField;
            }
            set {
                this.GOSMsgCellNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DepositDateType {
            get {
                return this.DepositDateTypeField;
            }
            set {
                this.DepositDateTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CRSTimerSpeed {
            get {
                return this.CRSTimerSpeedField;
            }
            set {
                this.CRSTimerSpeedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IndemnityText {
            get {
                return this.IndemnityTextField;
            }
            set {
                this.IndemnityTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PersonalInfoAuthText {
            get {
                return this.PersonalInfoAuthTextField;
            }
            set {
                this.PersonalInfoAuthTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MarketingAuthText {
            get {
                return this.MarketingAuthTextField;
            }
            set {
                this.MarketingAuthTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowSubTotals {
            get {
                return this.ShowSubTotalsField;
            }
            set {
                this.ShowSubTotalsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowSummary {
            get {
                return this.ShowSummaryField;
            }
            set {
                this.ShowSummaryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InvoiceMessage {
            get {
                return this.InvoiceMessageField;
            }
            set {
                this.InvoiceMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProFormaMessage {
            get {
                return this.ProFormaMessageField;
            }
            set {
                this.ProFormaMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DepositMessage {
            get {
                return this.DepositMessageField;
            }
            set {
                this.DepositMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WaitlistMessage {
            get {
                return this.WaitlistMessageField;
            }
            set {
                this.WaitlistMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string QuotationMessage {
            get {
                return this.QuotationMessageField;
            }
            set {
                this.QuotationMessageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BankAccountHolder {
            get {
                return this.BankAccountHolderField;
            }
            set {
                this.BankAccountHolderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BankName {
            get {
                return this.BankNameField;
            }
            set {
                this.BankNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BankBranchName {
            get {
                return this.BankBranchNameField;
            }
            set {
                this.BankBranchNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BankBranchCode {
            get {
                return this.BankBranchCodeField;
            }
            set {
                this.BankBranchCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BankAccountNumber {
            get {
                return this.BankAccountNumberField;
            }
            set {
                this.BankAccountNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BankSwiftCode {
            get {
                return this.BankSwiftCodeField;
            }
            set {
                this.BankSwiftCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CancellationPolicyConference {
            get {
                return this.CancellationPolicyConferenceField;
            }
            set {
                this.CancellationPolicyConferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CancellationPolicy {
            get {
                return this.CancellationPolicyField;
            }
            set {
                this.CancellationPolicyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DepositHeader {
            get {
                return this.DepositHeaderField;
            }
            set {
                this.DepositHeaderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DepositBanking {
            get {
                return this.DepositBankingField;
            }
            set {
                this.DepositBankingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ProFormaBanking {
            get {
                return this.ProFormaBankingField;
            }
            set {
                this.ProFormaBankingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool QuotationBanking {
            get {
                return this.QuotationBankingField;
            }
            set {
                this.QuotationBankingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool InvoiceBanking {
            get {
                return this.InvoiceBankingField;
            }
            set {
                this.InvoiceBankingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool WaitlistBanking {
            get {
                return this.WaitlistBankingField;
            }
            set {
                this.WaitlistBankingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DepositCancel {
            get {
                return this.DepositCancelField;
            }
            set {
                this.DepositCancelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ProFormaCancel {
            get {
                return this.ProFormaCancelField;
            }
            set {
                this.ProFormaCancelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool QuotationCancel {
            get {
                return this.QuotationCancelField;
            }
            set {
                this.QuotationCancelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool InvoiceCancel {
            get {
                return this.InvoiceCancelField;
            }
            set {
                this.InvoiceCancelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InvoiceHeader {
            get {
                return this.InvoiceHeaderField;
            }
            set {
                this.InvoiceHeaderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool WaitlistCancel {
            get {
                return this.WaitlistCancelField;
            }
            set {
                this.WaitlistCancelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProFormaHeader {
            get {
                return this.ProFormaHeaderField;
            }
            set {
                this.ProFormaHeaderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LevyHeading {
            get {
                return this.LevyHeadingField;
            }
            set {
                this.LevyHeadingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WaitlistHeader {
            get {
                return this.WaitlistHeaderField;
            }
            set {
                this.WaitlistHeaderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string QuotationHeader {
            get {
                return this.QuotationHeaderField;
            }
            set {
                this.QuotationHeaderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowCustomHeader {
            get {
                return this.ShowCustomHeaderField;
            }
            set {
                this.ShowCustomHeaderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressWorkAddress {
            get {
                return this.AddressWorkAddressField;
            }
            set {
                this.AddressWorkAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyRegNumber {
            get {
                return this.CompanyRegNumberField;
            }
            set {
                this.CompanyRegNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressWorkCity {
            get {
                return this.AddressWorkCityField;
            }
            set {
                this.AddressWorkCityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TelBusiness {
            get {
                return this.TelBusinessField;
            }
            set {
                this.TelBusinessField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressWorkProv {
            get {
                return this.AddressWorkProvField;
            }
            set {
                this.AddressWorkProvField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AddressWorkCntryID {
            get {
                return this.AddressWorkCntryIDField;
            }
            set {
                this.AddressWorkCntryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressPostalAddress {
            get {
                return this.AddressPostalAddressField;
            }
            set {
                this.AddressPostalAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressPostalCity {
            get {
                return this.AddressPostalCityField;
            }
            set {
                this.AddressPostalCityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressPostalProv {
            get {
                return this.AddressPostalProvField;
            }
            set {
                this.AddressPostalProvField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressPostalCode {
            get {
                return this.AddressPostalCodeField;
            }
            set {
                this.AddressPostalCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AddressPostalCntryID {
            get {
                return this.AddressPostalCntryIDField;
            }
            set {
                this.AddressPostalCntryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TelFax {
            get {
                return this.TelFaxField;
            }
            set {
                this.TelFaxField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressWorkCode {
            get {
                return this.AddressWorkCodeField;
            }
            set {
                this.AddressWorkCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WebSite {
            get {
                return this.WebSiteField;
            }
            set {
                this.WebSiteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowRatePDF {
            get {
                return this.ShowRatePDFField;
            }
            set {
                this.ShowRatePDFField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PromptCashup {
            get {
                return this.PromptCashupField;
            }
            set {
                this.PromptCashupField = value;
            }
        }
    }
}
