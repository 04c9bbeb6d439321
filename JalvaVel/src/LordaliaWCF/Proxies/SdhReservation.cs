namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdhReservation", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdhReservation : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CRS_GroupIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DateCreatedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IntTourOperatorIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReferalIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoMoveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RemarksField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoShowField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CreatedByField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FromVenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MarketCatIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserText3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReservationText3IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserText1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal OnlineDepositTotalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HasVirtualCardPaymentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FromOwnWebsiteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDaySharingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDayUnitField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDaySingleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDayExtraAdultField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDayChild3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDayChild2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PricePerDayChild1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeUnitPriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeSingleAdultField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeSharingAdultField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeExtraAdultField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeChild3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeChild2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NoChargeChild1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AccommodationTotalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ResReasonIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ConferenceTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool UpdateAvailabilityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CRS_MustCancelBookingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CancelReasonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CancelByUserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CancelDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsTempStorageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CommissionRecalcField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AgentAskedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CRSFolioField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal RateTotalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool OnlineCommissionDeductedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float OnlineCommissionPercField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal OnlineCommissionAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CustomRateIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GroupNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VoucherField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DepositDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BookedByContactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AgentIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PaymentContactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ExcludeLocalPricePDFField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short Child3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short Child2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short Child1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ChargeMasterField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short AdultsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int GroupReservationFolioField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Split_ReservationIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal DepositAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal BalanceCompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal BalanceGuestField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsConfRoomField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WebResNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReservationStatusIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReservationIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsConferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OtherAccIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<SdlContact> ContactsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ETDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ETAField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DateDepartureField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DateArrivalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIDField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductID {
            get {
                return this.ProductIDField;
            }
            set {
                this.ProductIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateArrival {
            get {
                return this.DateArrivalField;
            }
            set {
                this.DateArrivalField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateDeparture {
            get {
                return this.DateDepartureField;
            }
            set {
                this.DateDepartureField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ETA {
            get {
                return this.ETAField;
            }
            set {
                this.ETAField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ETD {
            get {
                return this.ETDField;
            }
            set {
                this.ETDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<SdlContact> Contacts {
            get {
                return this.ContactsField;
            }
            set {
                this.ContactsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ContactID {
            get {
                return this.ContactIDField;
            }
            set {
                this.ContactIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OtherAccID {
            get {
                return this.OtherAccIDField;
            }
            set {
                this.OtherAccIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsConference {
            get {
                return this.IsConferenceField;
            }
            set {
                this.IsConferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReservationID {
            get {
                return this.ReservationIDField;
            }
            set {
                this.ReservationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReservationStatusID {
            get {
                return this.ReservationStatusIDField;
            }
            set {
                this.ReservationStatusIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelID {
            get {
                return this.ChannelIDField;
            }
            set {
                this.ChannelIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string WebResNumber {
            get {
                return this.WebResNumberField;
            }
            set {
                this.WebResNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsConfRoom {
            get {
                return this.IsConfRoomField;
            }
            set {
                this.IsConfRoomField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal DepositAmount {
            get {
                return this.DepositAmountField;
            }
            set {
                this.DepositAmountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal BalanceCompany {
            get {
                return this.BalanceCompanyField;
            }
            set {
                this.BalanceCompanyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal BalanceGuest {
            get {
                return this.BalanceGuestField;
            }
            set {
                this.BalanceGuestField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Split_ReservationID {
            get {
                return this.Split_ReservationIDField;
            }
            set {
                this.Split_ReservationIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GroupReservationFolio {
            get {
                return this.GroupReservationFolioField;
            }
            set {
                this.GroupReservationFolioField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Adults {
            get {
                return this.AdultsField;
            }
            set {
                this.AdultsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ChargeMaster {
            get {
                return this.ChargeMasterField;
            }
            set {
                this.ChargeMasterField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Child1 {
            get {
                return this.Child1Field;
            }
            set {
                this.Child1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Child2 {
            get {
                return this.Child2Field;
            }
            set {
                this.Child2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Child3 {
            get {
                return this.Child3Field;
            }
            set {
                this.Child3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ExcludeLocalPricePDF {
            get {
                return this.ExcludeLocalPricePDFField;
            }
            set {
                this.ExcludeLocalPricePDFField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PaymentContactID {
            get {
                return this.PaymentContactIDField;
            }
            set {
                this.PaymentContactIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AgentID {
            get {
                return this.AgentIDField;
            }
            set {
                this.AgentIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BookedByContactID {
            get {
                return this.BookedByContactIDField;
            }
            set {
                this.BookedByContactIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DepositDate {
            get {
                return this.DepositDateField;
            }
            set {
                this.DepositDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Voucher {
            get {
                return this.VoucherField;
            }
            set {
                this.VoucherField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupName {
            get {
                return this.GroupNameField;
            }
            set {
                this.GroupNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RateNameID {
            get {
                return this.RateNameIDField;
            }
            set {
                this.RateNameIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CustomRateID {
            get {
                return this.CustomRateIDField;
            }
            set {
                this.CustomRateIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal OnlineCommissionAmount {
            get {
                return this.OnlineCommissionAmountField;
            }
            set {
                this.OnlineCommissionAmountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float OnlineCommissionPerc {
            get {
                return this.OnlineCommissionPercField;
            }
            set {
                this.OnlineCommissionPercField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool OnlineCommissionDeducted {
            get {
                return this.OnlineCommissionDeductedField;
            }
            set {
                this.OnlineCommissionDeductedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal RateTotal {
            get {
                return this.RateTotalField;
            }
            set {
                this.RateTotalField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CRSFolio {
            get {
                return this.CRSFolioField;
            }
            set {
                this.CRSFolioField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AgentAsked {
            get {
                return this.AgentAskedField;
            }
            set {
                this.AgentAskedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CommissionRecalc {
            get {
                return this.CommissionRecalcField;
            }
            set {
                this.CommissionRecalcField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsTempStorage {
            get {
                return this.IsTempStorageField;
            }
            set {
                this.IsTempStorageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CancelDate {
            get {
                return this.CancelDateField;
            }
            set {
                this.CancelDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CancelByUserID {
            get {
                return this.CancelByUserIDField;
            }
            set {
                this.CancelByUserIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CancelReason {
            get {
                return this.CancelReasonField;
            }
            set {
                this.CancelReasonField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CRS_MustCancelBooking {
            get {
                return this.CRS_MustCancelBookingField;
            }
            set {
                this.CRS_MustCancelBookingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsActive {
            get {
                return this.IsActiveField;
            }
            set {
                this.IsActiveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UpdateAvailability {
            get {
                return this.UpdateAvailabilityField;
            }
            set {
                this.UpdateAvailabilityField = value;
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
        public int ConferenceTypeID {
            get {
                return this.ConferenceTypeIDField;
            }
            set {
                this.ConferenceTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UserID {
            get {
                return this.UserIDField;
            }
            set {
                this.UserIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ResReasonID {
            get {
                return this.ResReasonIDField;
            }
            set {
                this.ResReasonIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal AccommodationTotal {
            get {
                return this.AccommodationTotalField;
            }
            set {
                this.AccommodationTotalField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeChild1 {
            get {
                return this.NoChargeChild1Field;
            }
            set {
                this.NoChargeChild1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeChild2 {
            get {
                return this.NoChargeChild2Field;
            }
            set {
                this.NoChargeChild2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeChild3 {
            get {
                return this.NoChargeChild3Field;
            }
            set {
                this.NoChargeChild3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeExtraAdult {
            get {
                return this.NoChargeExtraAdultField;
            }
            set {
                this.NoChargeExtraAdultField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeSharingAdult {
            get {
                return this.NoChargeSharingAdultField;
            }
            set {
                this.NoChargeSharingAdultField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeSingleAdult {
            get {
                return this.NoChargeSingleAdultField;
            }
            set {
                this.NoChargeSingleAdultField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoChargeUnitPrice {
            get {
                return this.NoChargeUnitPriceField;
            }
            set {
                this.NoChargeUnitPriceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDayChild1 {
            get {
                return this.PricePerDayChild1Field;
            }
            set {
                this.PricePerDayChild1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDayChild2 {
            get {
                return this.PricePerDayChild2Field;
            }
            set {
                this.PricePerDayChild2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDayChild3 {
            get {
                return this.PricePerDayChild3Field;
            }
            set {
                this.PricePerDayChild3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDayExtraAdult {
            get {
                return this.PricePerDayExtraAdultField;
            }
            set {
                this.PricePerDayExtraAdultField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDaySingle {
            get {
                return this.PricePerDaySingleField;
            }
            set {
                this.PricePerDaySingleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDayUnit {
            get {
                return this.PricePerDayUnitField;
            }
            set {
                this.PricePerDayUnitField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PricePerDaySharing {
            get {
                return this.PricePerDaySharingField;
            }
            set {
                this.PricePerDaySharingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FromOwnWebsite {
            get {
                return this.FromOwnWebsiteField;
            }
            set {
                this.FromOwnWebsiteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool HasVirtualCardPayment {
            get {
                return this.HasVirtualCardPaymentField;
            }
            set {
                this.HasVirtualCardPaymentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal OnlineDepositTotal {
            get {
                return this.OnlineDepositTotalField;
            }
            set {
                this.OnlineDepositTotalField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserText1 {
            get {
                return this.UserText1Field;
            }
            set {
                this.UserText1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReservationText3ID {
            get {
                return this.ReservationText3IDField;
            }
            set {
                this.ReservationText3IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserText3 {
            get {
                return this.UserText3Field;
            }
            set {
                this.UserText3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MarketCatID {
            get {
                return this.MarketCatIDField;
            }
            set {
                this.MarketCatIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FromVenueID {
            get {
                return this.FromVenueIDField;
            }
            set {
                this.FromVenueIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CreatedBy {
            get {
                return this.CreatedByField;
            }
            set {
                this.CreatedByField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoShow {
            get {
                return this.NoShowField;
            }
            set {
                this.NoShowField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Remarks {
            get {
                return this.RemarksField;
            }
            set {
                this.RemarksField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NoMove {
            get {
                return this.NoMoveField;
            }
            set {
                this.NoMoveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ReferalID {
            get {
                return this.ReferalIDField;
            }
            set {
                this.ReferalIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int IntTourOperatorID {
            get {
                return this.IntTourOperatorIDField;
            }
            set {
                this.IntTourOperatorIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateCreated {
            get {
                return this.DateCreatedField;
            }
            set {
                this.DateCreatedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CRS_GroupID {
            get {
                return this.CRS_GroupIDField;
            }
            set {
                this.CRS_GroupIDField = value;
            }
        }
    }
}
