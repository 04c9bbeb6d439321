/*
 * Extends SdlVenueInfo with flat, auto-implemented venue settings, each marked as a data member so
 * the WCF data contract serializer reads and writes it alongside the members declared in the
 * class's other parts. Nothing here validates or converts values; each property holds whatever the
 * serializer or the setup code assigns. No Name or Order is given, so each member travels under
 * its exact property name and in ordinal alphabetical order, and the names must keep matching the
 * service contract letter for letter. A member missing from an incoming message keeps its default:
 * null, false, 0 or 0.0.
 */
namespace JalvaVel.LordaliaWCF {
    
    // The venue members that the venue setup (WelroVex SuhVenueForm) binds, as BelraBex.SdlVenueInfo
    // holds them; the eRes and In1 interface settings are held by no server type and stay on the client.
    public partial class SdlVenueInfo {
        
        /// <summary>
        /// Unlike the generated proxy types in this namespace, these are plain auto-properties with
        /// no backing fields tagged OptionalField; the DataMember attribute alone puts each one
        /// into the contract.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllocationDays { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool BlockPos { get; set; }
        
        /// <summary>
        /// The meal times are plain strings and are not parsed here, so whatever text the caller
        /// stores is sent unchanged. BreakFastEnd keeps its capital F because the wire name is the
        /// property name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BreakFastEnd { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CMSStartMonday { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CommOnAccomOnly { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ConfDepositAccomConfOnly { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ConvertCustomDocsPDF { get; set; }
        
        /// <summary>
        /// If the message carries no value, the ID stays 0, so a reader cannot tell an absent value
        /// from an explicit 0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DefaultTitleID { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DepositAccomOnly { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DepositLessComm { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DinnerEnd { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DinnerStart { get; set; }
        
        /// <summary>
        /// The spelling EnforceBussinessSource is part of the contract name. Correcting it here
        /// would stop the serializer from matching the element, and the property would silently
        /// stay false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceBussinessSource { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceCarReg1 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceContactText1 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceContactText2 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceEmail { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceFax { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceFname { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceLname { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceMobile { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceNationality { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceOnCheckIn { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceProvinceState { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceReason { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceReservationText1 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceReservationText2 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceReservationText3 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceReservationText4 { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceTelNo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnforceVoucherNumber { get; set; }
        
        /// <summary>
        /// The key and credential strings are stored and serialized exactly as given; this class
        /// applies no masking or transformation to them.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EverlyticAPIKey { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EverlyticUserName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FixCommission { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ForceCashupsBeforeDayEnd { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ForceDeposit { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ForceDepositPayment { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ForceRateAsk { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ForceTaxSelection { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GenAccommFromRates { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string In1HotelCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string In1Password { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string In1UserName { get; set; }
        
        /// <summary>
        /// Latitude and Longitude default to 0.0 when absent. That is itself a valid coordinate, so
        /// a missing position reads as the point 0,0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Latitude { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Longitude { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LunchEnd { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MerchantNumber { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PermitActiveOutDayEnd { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PrintNotePad { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ProtectInvoices { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ProtectReports { get; set; }
        
        /// <summary>
        /// Ordinal ordering puts ResResponsibleText before ResetReserColor: the first three
        /// characters match, and at the fourth 'R' (0x52) sorts before 'e' (0x65). Reordering the
        /// declarations here does not change the order on the wire.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResResponsibleText { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ResetReserColor { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RevinatePassword { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RevinateUsername { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SaveCancelAsNoShow { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SmallRemarksBox { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SurveyEmailAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TelAfterHours { get; set; }
        
        /// <summary>
        /// In ordinal order, lowercase names sort after every uppercase one, so the eRes members
        /// are written last, after TelAfterHours. Renaming them with an uppercase initial would
        /// change both their wire names and their positions.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResHotelCode { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResIPAddress { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResPassword { get; set; }
        
        /// <summary>
        /// eResPort is a string, so the port is neither checked nor range-limited here; any numeric
        /// conversion is left to the code that reads it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResPort { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResUserName { get; set; }
    }
}
