/*
 * Defines four data-contract classes that carry a property's listing details, its rates, its fee
 * policies and opportunity records between this client and a remote service. Each class keeps its
 * values in private fields, and every property except ExtensionData is a serialized member, so the
 * XML element names and order come from the property names and not from the field names.
 * ChannelProperty holds its rates as a list of ChannelPropertyRates. The other types only repeat
 * the ChannelPropertyID and VenueID values, and nothing here links those records to a property;
 * the caller matches them. None of the accessors validate, convert or copy anything.
 */
namespace JalvaVel.LordaliaWCF {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ChannelProperty", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class ChannelProperty : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        /// <summary>
        /// Holds XML elements that arrived with no matching member, so a deserialize-then-serialize
        /// round trip writes them back unchanged. It is NonSerialized, so a field-based copy of the
        /// object made through the Serializable attribute drops it, while DataContractSerializer
        /// keeps it through the ExtensionData property.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// OptionalField only matters for field-based formatters that honour the Serializable
        /// attribute: a stream without this field still loads, and the field is left at its
        /// default. DataContractSerializer ignores it and works from the DataMember properties
        /// below.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdminCellField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdminEmailField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdminFirstnameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdminLastnameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdminTellField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AirportCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AirportNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AttractionsField;
        
        /// <summary>
        /// As a decimal it keeps the exact amount, with no binary rounding. A missing element
        /// leaves 0, which cannot be told apart from a breakfast price sent as 0.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal BreakfastPriceField;
        
        /// <summary>
        /// Plain bool with no null state: an absent element reads back as false, the same as an
        /// explicit false from the service.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CAPIAuthorisedField;
        
        /// <summary>
        /// DataContractSerializer builds the object without running a constructor, so any int
        /// member whose element is missing stays 0. Code that treats 0 as "no channel" reads a
        /// missing value and a real 0 the same way.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelPropertyIDField;
        
        /// <summary>
        /// ChildPolicy and ChildPolicy2 are two independent free-text members; nothing here joins
        /// them or falls back from one to the other.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ChildPolicyField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ChildPolicy2Field;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DirectionsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DistFromAirportField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EventsActivitiesField;
        
        /// <summary>
        /// Null when the element is absent, but an empty list when the element is present with no
        /// items, so callers must check for both before enumerating.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> FacilitiesProvidedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool GuestIdentificationField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HasRestaurantField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HotelCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool InformArrivalTimeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JourneyTimeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LanguagesSpokenField;
        
        /// <summary>
        /// Latitude and Longitude are plain doubles with no range check: a value of 200 passes, and
        /// a missing element gives 0, which is a valid point on the map.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private double LatitudeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private double LongitudeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PayBeforeStayField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PetsPolicyField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhysicalAddressField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhysicalCityField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhysicalCodeField;
        
        /// <summary>
        /// The country is sent as a number, with no name, and nothing in this type looks it up.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PhysicalCountryIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhysicalProvField;
        
        /// <summary>
        /// The postal fields mirror the physical ones, but the two sets are separate; nothing
        /// copies one into the other when one set is empty.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PostalAddressField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PostalCityField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PostalCodeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PostalCountryIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PostalProvField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PropertyNameField;
        
        /// <summary>
        /// Each item is a ChannelPropertyRates record that repeats ChannelPropertyID and VenueID;
        /// nothing checks that those repeated values match this object's.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<ChannelPropertyRates> RatesField;
        
        /// <summary>
        /// Renovation is a separate flag, and setting it does not set RenovationFrom or
        /// RenovationTo. With the flag false, the dates may still hold values, or DateTime.MinValue
        /// if they were never sent.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool RenovationField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime RenovationFromField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime RenovationToField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RoomsField;
        
        /// <summary>
        /// The security-deposit flag, amount, day count and collect and return texts are stored
        /// independently; a true flag with amount 0, or an amount with the flag false, is accepted
        /// as is.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SecurityDepositField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal SecurityDepositAmountField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SecurityDepositCollectMethodField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SecurityDepositCollectNumDaysField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SecurityDepositCollectWhenField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SecurityDepositReturnMethodField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SecurityDepositReturnWhenField;
        
        /// <summary>
        /// Stored as a plain int with no bounds, so 0 means either unset or a real grading of 0.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int StarGradingField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool TattooRestrictionField;
        
        /// <summary>
        /// Arrival and departure times travel as strings, not as TimeSpan or DateTime, so this type
        /// does no parsing and accepts any format the service sends.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TimeArriveField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TimeDepartField;
        
        /// <summary>
        /// TransportArranged, TransportPrice and TransportType do not depend on each other; a price
        /// can be held while the flag is false.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool TransportArrangedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal TransportPriceField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TransportTypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VenueTypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WebDescriptionShortField;

        /// <summary>
        /// Hidden from property grids and designers, and left out of the contract because it has no
        /// DataMember. The serializer reaches it only through IExtensibleDataObject.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                // Null until a deserialization stores unmatched elements here, or until a caller
                // assigns a value.
                return this.extensionDataField;
            }
            set {
                // Assigning null throws away any unknown elements held, so a later serialization
                // writes only the known members.
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// With no Name set, the XML element name is the property name itself. Renaming the
        /// property changes the wire name, and the service's element would then no longer match and
        /// would end up in ExtensionData.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminCell {
            get {
                // Returns the field with no null check or default substitution, so a missing
                // element comes back as null.
                return this.AdminCellField;
            }
            set {
                // No validation or trimming: whatever is assigned is what gets serialized.
                this.AdminCellField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminEmail {
            get {
                return this.AdminEmailField;
            }
            set {
                this.AdminEmailField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminFirstname {
            get {
                return this.AdminFirstnameField;
            }
            set {
                this.AdminFirstnameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminLastname {
            get {
                return this.AdminLastnameField;
            }
            set {
                this.AdminLastnameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AdminTell {
            get {
                return this.AdminTellField;
            }
            set {
                this.AdminTellField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AirportCode {
            get {
                return this.AirportCodeField;
            }
            set {
                this.AirportCodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AirportName {
            get {
                return this.AirportNameField;
            }
            set {
                this.AirportNameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Attractions {
            get {
                return this.AttractionsField;
            }
            set {
                this.AttractionsField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal BreakfastPrice {
            get {
                return this.BreakfastPriceField;
            }
            set {
                this.BreakfastPriceField = value;
            }
        }
        
        /// <summary>
        /// With no Order set, members are written in ordinal name order. CAPIAuthorised comes
        /// before ChannelID because uppercase 'A' (65) sorts before lowercase 'h' (104), so the
        /// position in the source file has no effect on the XML.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool CAPIAuthorised {
            get {
                return this.CAPIAuthorisedField;
            }
            set {
                this.CAPIAuthorisedField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelID {
            get {
                return this.ChannelIDField;
            }
            set {
                this.ChannelIDField = value;
            }
        }
        
        /// <summary>
        /// The same member appears in all four types of this contract. This one identifies the
        /// property itself, and the others carry it as a plain copy.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelPropertyID {
            get {
                return this.ChannelPropertyIDField;
            }
            set {
                this.ChannelPropertyIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ChildPolicy {
            get {
                return this.ChildPolicyField;
            }
            set {
                this.ChildPolicyField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ChildPolicy2 {
            get {
                return this.ChildPolicy2Field;
            }
            set {
                this.ChildPolicy2Field = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Directions {
            get {
                return this.DirectionsField;
            }
            set {
                this.DirectionsField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DistFromAirport {
            get {
                return this.DistFromAirportField;
            }
            set {
                this.DistFromAirportField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EventsActivities {
            get {
                return this.EventsActivitiesField;
            }
            set {
                this.EventsActivitiesField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<string> FacilitiesProvided {
            get {
                // Returns the stored list itself, so changes the caller makes to it change this
                // object's state.
                return this.FacilitiesProvidedField;
            }
            set {
                // Stores the caller's list reference without a copy; later changes to that list
                // show up here and in any later serialization.
                this.FacilitiesProvidedField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool GuestIdentification {
            get {
                return this.GuestIdentificationField;
            }
            set {
                this.GuestIdentificationField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool HasRestaurant {
            get {
                return this.HasRestaurantField;
            }
            set {
                this.HasRestaurantField = value;
            }
        }
        
        /// <summary>
        /// No type-level rule ties this code to PropertyName or ChannelPropertyID; each is set on
        /// its own.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HotelCode {
            get {
                return this.HotelCodeField;
            }
            set {
                this.HotelCodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool InformArrivalTime {
            get {
                return this.InformArrivalTimeField;
            }
            set {
                this.InformArrivalTimeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string JourneyTime {
            get {
                return this.JourneyTimeField;
            }
            set {
                this.JourneyTimeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string LanguagesSpoken {
            get {
                return this.LanguagesSpokenField;
            }
            set {
                this.LanguagesSpokenField = value;
            }
        }
        
        /// <summary>
        /// Deserialization is order-sensitive: an element that arrives outside the ordinal name
        /// order is not matched, keeps 0 here, and lands in ExtensionData.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double Latitude {
            get {
                return this.LatitudeField;
            }
            set {
                this.LatitudeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double Longitude {
            get {
                return this.LongitudeField;
            }
            set {
                this.LongitudeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool PayBeforeStay {
            get {
                return this.PayBeforeStayField;
            }
            set {
                this.PayBeforeStayField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PetsPolicy {
            get {
                return this.PetsPolicyField;
            }
            set {
                this.PetsPolicyField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PhysicalAddress {
            get {
                return this.PhysicalAddressField;
            }
            set {
                this.PhysicalAddressField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PhysicalCity {
            get {
                return this.PhysicalCityField;
            }
            set {
                this.PhysicalCityField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PhysicalCode {
            get {
                return this.PhysicalCodeField;
            }
            set {
                this.PhysicalCodeField = value;
            }
        }
        
        /// <summary>
        /// Like PostalCountryID, this is a bare number; 0 is what a missing element yields.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int PhysicalCountryID {
            get {
                return this.PhysicalCountryIDField;
            }
            set {
                this.PhysicalCountryIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PhysicalProv {
            get {
                return this.PhysicalProvField;
            }
            set {
                this.PhysicalProvField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PostalAddress {
            get {
                return this.PostalAddressField;
            }
            set {
                this.PostalAddressField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PostalCity {
            get {
                return this.PostalCityField;
            }
            set {
                this.PostalCityField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PostalCode {
            get {
                return this.PostalCodeField;
            }
            set {
                this.PostalCodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int PostalCountryID {
            get {
                return this.PostalCountryIDField;
            }
            set {
                this.PostalCountryIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PostalProv {
            get {
                return this.PostalProvField;
            }
            set {
                this.PostalProvField = value;
            }
        }
        
        /// <summary>
        /// A null name is accepted and, because EmitDefaultValue is left at true, is written as a
        /// nil element rather than omitted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PropertyName {
            get {
                return this.PropertyNameField;
            }
            set {
                this.PropertyNameField = value;
            }
        }
        
        /// <summary>
        /// Element items are written under the ChannelPropertyRates contract name, so renaming that
        /// class's contract would break matching of these items.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<ChannelPropertyRates> Rates {
            get {
                // Returns the live list, not a copy; null if the element never arrived.
                return this.RatesField;
            }
            set {
                // Holds the assigned reference as is, so several ChannelProperty objects can share
                // and change one list.
                this.RatesField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Renovation {
            get {
                return this.RenovationField;
            }
            set {
                this.RenovationField = value;
            }
        }
        
        /// <summary>
        /// DateTime is not nullable here, so "no date" shows up as DateTime.MinValue, not null. The
        /// DateTime Kind is carried through serialization, so local and UTC values keep their
        /// meaning.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime RenovationFrom {
            get {
                return this.RenovationFromField;
            }
            set {
                this.RenovationFromField = value;
            }
        }
        
        /// <summary>
        /// Nothing checks that RenovationTo is later than RenovationFrom; reversed ranges pass
        /// through unchanged.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime RenovationTo {
            get {
                return this.RenovationToField;
            }
            set {
                this.RenovationToField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Rooms {
            get {
                return this.RoomsField;
            }
            set {
                this.RoomsField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool SecurityDeposit {
            get {
                return this.SecurityDepositField;
            }
            set {
                this.SecurityDepositField = value;
            }
        }
        
        /// <summary>
        /// Kept exactly as a decimal with no currency attached; the currency is not part of this
        /// type.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal SecurityDepositAmount {
            get {
                return this.SecurityDepositAmountField;
            }
            set {
                this.SecurityDepositAmountField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SecurityDepositCollectMethod {
            get {
                return this.SecurityDepositCollectMethodField;
            }
            set {
                this.SecurityDepositCollectMethodField = value;
            }
        }
        
        /// <summary>
        /// Plain int with no sign check, so negative day counts are stored and sent as given.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int SecurityDepositCollectNumDays {
            get {
                return this.SecurityDepositCollectNumDaysField;
            }
            set {
                this.SecurityDepositCollectNumDaysField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SecurityDepositCollectWhen {
            get {
                return this.SecurityDepositCollectWhenField;
            }
            set {
                this.SecurityDepositCollectWhenField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SecurityDepositReturnMethod {
            get {
                return this.SecurityDepositReturnMethodField;
            }
            set {
                this.SecurityDepositReturnMethodField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string SecurityDepositReturnWhen {
            get {
                return this.SecurityDepositReturnWhenField;
            }
            set {
                this.SecurityDepositReturnWhenField = value;
            }
        }
        
        /// <summary>
        /// A grading of 0 is written to the wire, because default values are still emitted under
        /// the DataMember settings used here.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int StarGrading {
            get {
                return this.StarGradingField;
            }
            set {
                this.StarGradingField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool TattooRestriction {
            get {
                return this.TattooRestrictionField;
            }
            set {
                this.TattooRestrictionField = value;
            }
        }
        
        /// <summary>
        /// Accepts any text, including empty or null, since no time parsing happens in this type.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeArrive {
            get {
                return this.TimeArriveField;
            }
            set {
                this.TimeArriveField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeDepart {
            get {
                return this.TimeDepartField;
            }
            set {
                this.TimeDepartField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool TransportArranged {
            get {
                return this.TransportArrangedField;
            }
            set {
                this.TransportArrangedField = value;
            }
        }
        
        /// <summary>
        /// Written even when 0, so a receiver sees an explicit zero price rather than a missing
        /// one.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal TransportPrice {
            get {
                return this.TransportPriceField;
            }
            set {
                this.TransportPriceField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TransportType {
            get {
                return this.TransportTypeField;
            }
            set {
                this.TransportTypeField = value;
            }
        }
        
        /// <summary>
        /// Integer venue key, repeated on ChannelPropertyRates, GarletorFeePolicies and
        /// BDCOpportunity, where the same 0-when-missing rule applies.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int VenueID {
            get {
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string VenueType {
            get {
                return this.VenueTypeField;
            }
            set {
                this.VenueTypeField = value;
            }
        }
        
        /// <summary>
        /// Last member in ordinal order, so this element closes the ChannelProperty XML.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string WebDescriptionShort {
            get {
                // Returns null if the service omitted the element; callers showing it need a null
                // check.
                return this.WebDescriptionShortField;
            }
            set {
                this.WebDescriptionShortField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ChannelPropertyRates", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class ChannelPropertyRates : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        /// <summary>
        /// Rate rows that ChannelProperty.Rates holds, or that are sent alone. The class is
        /// partial, so further members can sit in another file under the same class without editing
        /// this one. As in ChannelProperty, unmatched XML is kept here so a round trip does not
        /// lose it.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// Absent elements leave 0, since the serializer creates the object without calling a
        /// constructor.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelPropertyIDField;
        
        /// <summary>
        /// RateName and RateNameID are stored separately; setting one does not look up or change
        /// the other.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RateNameField;
        
        /// <summary>
        /// Sorted after RateName in the XML because the shorter string sorts first when one name is
        /// a prefix of the other.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        /// <summary>
        /// Browsable(false) keeps this out of designer grids; it is still read and written by the
        /// serializer through the interface.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                // Null unless a deserialization found unknown elements or a value was assigned.
                return this.extensionDataField;
            }
            set {
                // A null value drops the stored unknown elements, so they are not written back.
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelID {
            get {
                // Returns 0 both for a missing element and for a real channel id of 0.
                return this.ChannelIDField;
            }
            set {
                this.ChannelIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelPropertyID {
            get {
                // Repeats the parent property's id; nothing forces it to equal the ChannelProperty
                // it sits under.
                return this.ChannelPropertyIDField;
            }
            set {
                this.ChannelPropertyIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RateName {
            get {
                // May be null; with EmitDefaultValue at its default, a null is written as a nil
                // element.
                return this.RateNameField;
            }
            set {
                this.RateNameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int RateNameID {
            get {
                // No range check; negative ids pass through.
                return this.RateNameIDField;
            }
            set {
                this.RateNameIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int VenueID {
            get {
                // Last in ordinal order among this type's members.
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="GarletorFeePolicies", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class GarletorFeePolicies : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        /// <summary>
        /// Fee and policy rows tied to a property only by the ChannelPropertyID and VenueID values
        /// they carry. As elsewhere, every data field is OptionalField and only the properties form
        /// the contract.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// Exact decimal amount; 0 when missing, the same as a free fee.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AmountField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelPropertyIDField;
        
        /// <summary>
        /// Frequency travels as free text, not an enum, so any value the service sends is accepted
        /// without checking.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ChargeFrequencyField;
        
        /// <summary>
        /// Integer code with no named values in this type; 0 also stands for "missing".
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CodeField;
        
        /// <summary>
        /// Condition and Coverage are independent strings; neither is parsed or checked against the
        /// other.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ConditionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CoverageField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        /// <summary>
        /// PolicyType and Type are two separate members with separate elements; filling one does
        /// not fill the other.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PolicyTypeField;
        
        /// <summary>
        /// Held as a string, so no boolean or numeric meaning is enforced here.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReserveField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        /// <summary>
        /// Same extension-data handling as the other types, hidden from designers by
        /// Browsable(false).
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                // Null before deserialization stores unknown content.
                return this.extensionDataField;
            }
            set {
                // Clearing it loses any unmatched elements that arrived with this object.
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Written even when 0, since default values are emitted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Amount {
            get {
                return this.AmountField;
            }
            set {
                this.AmountField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelPropertyID {
            get {
                // Plain copy of a property id; nothing here checks that it refers to an existing
                // ChannelProperty.
                return this.ChannelPropertyIDField;
            }
            set {
                this.ChannelPropertyIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ChargeFrequency {
            get {
                return this.ChargeFrequencyField;
            }
            set {
                this.ChargeFrequencyField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Code {
            get {
                // Returns the stored int unchanged; no mapping to a name exists in this type.
                return this.CodeField;
            }
            set {
                this.CodeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Condition {
            get {
                return this.ConditionField;
            }
            set {
                this.ConditionField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Coverage {
            get {
                return this.CoverageField;
            }
            set {
                this.CoverageField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                // The XML element is named Name, because the property name is used when DataMember
                // sets none.
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PolicyType {
            get {
                return this.PolicyTypeField;
            }
            set {
                this.PolicyTypeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Reserve {
            get {
                return this.ReserveField;
            }
            set {
                this.ReserveField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Type {
            get {
                // Inside this class, an unqualified Type used as an expression binds to this
                // string property and not to a type.
                return this.TypeField;
            }
            set {
                this.TypeField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int VenueID {
            get {
                // 0 when the element is missing, as in the other three types.
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="BDCOpportunity", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class BDCOpportunity : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        /// <summary>
        /// Opportunity records carrying text, a link, an image and a string identifier for a
        /// property, matched to it only by ChannelPropertyID and VenueID. Every data member except
        /// the ids and Image is a string with no validation.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ActionField;
        
        /// <summary>
        /// Kept under the name CTA as given, as plain text, with nothing here checking its content.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CTAField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CategoryField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelPropertyIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescriptionField;
        
        /// <summary>
        /// Stored as text only; nothing in this type calls or resolves it.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DestinationAPIField;
        
        /// <summary>
        /// Binary data goes over XML as base64 text, so the message is larger than the raw bytes,
        /// by about four characters for every three bytes.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] ImageField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ImplementationField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InstructionsField;
        
        /// <summary>
        /// The only identifier in these types held as a string rather than an int, so it can be
        /// null or empty instead of 0.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OpportunityIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TitleField;
        
        /// <summary>
        /// Not parsed or checked as a URI; any string is accepted.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string URLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        /// <summary>
        /// Same round-trip store for unknown elements as in the other three types.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                // Null until something is stored.
                return this.extensionDataField;
            }
            set {
                // Setting null drops the unknown elements kept from deserialization.
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Action {
            get {
                // Null when the service left the element out.
                return this.ActionField;
            }
            set {
                this.ActionField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CTA {
            get {
                return this.CTAField;
            }
            set {
                this.CTAField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Category {
            get {
                return this.CategoryField;
            }
            set {
                this.CategoryField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelPropertyID {
            get {
                // 0 when missing; nothing here relates it to a loaded ChannelProperty.
                return this.ChannelPropertyIDField;
            }
            set {
                this.ChannelPropertyIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string DestinationAPI {
            get {
                return this.DestinationAPIField;
            }
            set {
                this.DestinationAPIField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Image {
            get {
                // Returns the stored array, so writes to its elements change this object's image.
                return this.ImageField;
            }
            set {
                // Keeps the caller's array without copying; changing that array later changes what
                // gets serialized.
                this.ImageField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Implementation {
            get {
                return this.ImplementationField;
            }
            set {
                this.ImplementationField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Instructions {
            get {
                return this.InstructionsField;
            }
            set {
                this.InstructionsField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string OpportunityID {
            get {
                // Returned as sent; compare it as a string, since no numeric form is kept.
                return this.OpportunityIDField;
            }
            set {
                this.OpportunityIDField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                this.TitleField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string URL {
            get {
                // May be null or any text; nothing here checks it.
                return this.URLField;
            }
            set {
                this.URLField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int VenueID {
            get {
                // Last member in ordinal order, so this element ends the BDCOpportunity XML.
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
    }
}
