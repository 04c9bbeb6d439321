namespace JalvaVel.LordaliaWCF {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WebRoomType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    [System.SerializableAttribute()]
    public partial class WebRoomType : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AgodaHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AgodaRate1CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AgodaRate2CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AgodaRate3CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AgodaRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AlwaysVisibleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<RoomTypeBedSetup> BedSetupsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BookingComHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BookingComNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BookingComRate1CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BookingComRate2CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BookingComRate3CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BookingComRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BookingComRoomTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelPropertyIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ChildPolicyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DisplaySequenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DisplayTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExpediaHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExpediaRate1CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExpediaRate2CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExpediaRate3CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExpediaRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<RoomTypeFacility> FacilitiesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double FloorSizeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HostelWorldHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HostelWorldRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<int> ImagesLoadedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string In1HotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string In1RoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxPaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxPaxAdultsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxPaxChild1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxPaxChild2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxPaxChild3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MyAllocatorHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MyAllocatorRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NBridgeHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NBridgeRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductTypeDescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductTypeNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RoomCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RoomTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SabreHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SabreRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowCRSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowIntegratorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ShowWebsiteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SiteMinderHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SiteMinderRate1CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SiteMinderRate2CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SiteMinderRate3CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SiteMinderRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SmokingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StaahHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StaahRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TripAdvisorHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TripAdvisorRate1CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TripAdvisorRate2CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TripAdvisorRate3CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TripAdvisorRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VideoLinkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eResHotelCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eResRate1CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eResRate2CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eResRate3CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eResRoomCodeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AgodaHotelCode {
            get {
                return this.AgodaHotelCodeField;
            }
            set {
                this.AgodaHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AgodaRate1Code {
            get {
                return this.AgodaRate1CodeField;
            }
            set {
                this.AgodaRate1CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AgodaRate2Code {
            get {
                return this.AgodaRate2CodeField;
            }
            set {
                this.AgodaRate2CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AgodaRate3Code {
            get {
                return this.AgodaRate3CodeField;
            }
            set {
                this.AgodaRate3CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AgodaRoomCode {
            get {
                return this.AgodaRoomCodeField;
            }
            set {
                this.AgodaRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AlwaysVisible {
            get {
                return this.AlwaysVisibleField;
            }
            set {
                this.AlwaysVisibleField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<RoomTypeBedSetup> BedSetups {
            get {
                return this.BedSetupsField;
            }
            set {
                this.BedSetupsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookingComHotelCode {
            get {
                return this.BookingComHotelCodeField;
            }
            set {
                this.BookingComHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookingComName {
            get {
                return this.BookingComNameField;
            }
            set {
                this.BookingComNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookingComRate1Code {
            get {
                return this.BookingComRate1CodeField;
            }
            set {
                this.BookingComRate1CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookingComRate2Code {
            get {
                return this.BookingComRate2CodeField;
            }
            set {
                this.BookingComRate2CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookingComRate3Code {
            get {
                return this.BookingComRate3CodeField;
            }
            set {
                this.BookingComRate3CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BookingComRoomCode {
            get {
                return this.BookingComRoomCodeField;
            }
            set {
                this.BookingComRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BookingComRoomTypeID {
            get {
                return this.BookingComRoomTypeIDField;
            }
            set {
                this.BookingComRoomTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelPropertyID {
            get {
                return this.ChannelPropertyIDField;
            }
            set {
                this.ChannelPropertyIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ChildPolicy {
            get {
                return this.ChildPolicyField;
            }
            set {
                this.ChildPolicyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DisplaySequence {
            get {
                return this.DisplaySequenceField;
            }
            set {
                this.DisplaySequenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DisplayTime {
            get {
                return this.DisplayTimeField;
            }
            set {
                this.DisplayTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExpediaHotelCode {
            get {
                return this.ExpediaHotelCodeField;
            }
            set {
                this.ExpediaHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExpediaRate1Code {
            get {
                return this.ExpediaRate1CodeField;
            }
            set {
                this.ExpediaRate1CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExpediaRate2Code {
            get {
                return this.ExpediaRate2CodeField;
            }
            set {
                this.ExpediaRate2CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExpediaRate3Code {
            get {
                return this.ExpediaRate3CodeField;
            }
            set {
                this.ExpediaRate3CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExpediaRoomCode {
            get {
                return this.ExpediaRoomCodeField;
            }
            set {
                this.ExpediaRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<RoomTypeFacility> Facilities {
            get {
                return this.FacilitiesField;
            }
            set {
                this.FacilitiesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double FloorSize {
            get {
                return this.FloorSizeField;
            }
            set {
                this.FloorSizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostelWorldHotelCode {
            get {
                return this.HostelWorldHotelCodeField;
            }
            set {
                this.HostelWorldHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostelWorldRoomCode {
            get {
                return this.HostelWorldRoomCodeField;
            }
            set {
                this.HostelWorldRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<int> ImagesLoaded {
            get {
                return this.ImagesLoadedField;
            }
            set {
                this.ImagesLoadedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string In1HotelCode {
            get {
                return this.In1HotelCodeField;
            }
            set {
                this.In1HotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string In1RoomCode {
            get {
                return this.In1RoomCodeField;
            }
            set {
                this.In1RoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPax {
            get {
                return this.MaxPaxField;
            }
            set {
                this.MaxPaxField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPaxAdults {
            get {
                return this.MaxPaxAdultsField;
            }
            set {
                this.MaxPaxAdultsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPaxChild1 {
            get {
                return this.MaxPaxChild1Field;
            }
            set {
                this.MaxPaxChild1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPaxChild2 {
            get {
                return this.MaxPaxChild2Field;
            }
            set {
                this.MaxPaxChild2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPaxChild3 {
            get {
                return this.MaxPaxChild3Field;
            }
            set {
                this.MaxPaxChild3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MyAllocatorHotelCode {
            get {
                return this.MyAllocatorHotelCodeField;
            }
            set {
                this.MyAllocatorHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MyAllocatorRoomCode {
            get {
                return this.MyAllocatorRoomCodeField;
            }
            set {
                this.MyAllocatorRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NBridgeHotelCode {
            get {
                return this.NBridgeHotelCodeField;
            }
            set {
                this.NBridgeHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NBridgeRoomCode {
            get {
                return this.NBridgeRoomCodeField;
            }
            set {
                this.NBridgeRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductTypeDescription {
            get {
                return this.ProductTypeDescriptionField;
            }
            set {
                this.ProductTypeDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductTypeID {
            get {
                return this.ProductTypeIDField;
            }
            set {
                this.ProductTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductTypeName {
            get {
                return this.ProductTypeNameField;
            }
            set {
                this.ProductTypeNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RoomCount {
            get {
                return this.RoomCountField;
            }
            set {
                this.RoomCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RoomTypeID {
            get {
                return this.RoomTypeIDField;
            }
            set {
                this.RoomTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SabreHotelCode {
            get {
                return this.SabreHotelCodeField;
            }
            set {
                this.SabreHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SabreRoomCode {
            get {
                return this.SabreRoomCodeField;
            }
            set {
                this.SabreRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowCRS {
            get {
                return this.ShowCRSField;
            }
            set {
                this.ShowCRSField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowIntegrator {
            get {
                return this.ShowIntegratorField;
            }
            set {
                this.ShowIntegratorField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowWebsite {
            get {
                return this.ShowWebsiteField;
            }
            set {
                this.ShowWebsiteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SiteMinderHotelCode {
            get {
                return this.SiteMinderHotelCodeField;
            }
            set {
                this.SiteMinderHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SiteMinderRate1Code {
            get {
                return this.SiteMinderRate1CodeField;
            }
            set {
                this.SiteMinderRate1CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SiteMinderRate2Code {
            get {
                return this.SiteMinderRate2CodeField;
            }
            set {
                this.SiteMinderRate2CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SiteMinderRate3Code {
            get {
                return this.SiteMinderRate3CodeField;
            }
            set {
                this.SiteMinderRate3CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SiteMinderRoomCode {
            get {
                return this.SiteMinderRoomCodeField;
            }
            set {
                this.SiteMinderRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Smoking {
            get {
                return this.SmokingField;
            }
            set {
                this.SmokingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StaahHotelCode {
            get {
                return this.StaahHotelCodeField;
            }
            set {
                this.StaahHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StaahRoomCode {
            get {
                return this.StaahRoomCodeField;
            }
            set {
                this.StaahRoomCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TripAdvisorHotelCode {
            get {
                return this.TripAdvisorHotelCodeField;
            }
            set {
                this.TripAdvisorHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TripAdvisorRate1Code {
            get {
                return this.TripAdvisorRate1CodeField;
            }
            set {
                this.TripAdvisorRate1CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TripAdvisorRate2Code {
            get {
                return this.TripAdvisorRate2CodeField;
            }
            set {
                this.TripAdvisorRate2CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TripAdvisorRate3Code {
            get {
                return this.TripAdvisorRate3CodeField;
            }
            set {
                this.TripAdvisorRate3CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TripAdvisorRoomCode {
            get {
                return this.TripAdvisorRoomCodeField;
            }
            set {
                this.TripAdvisorRoomCodeField = value;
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
        public string VideoLink {
            get {
                return this.VideoLinkField;
            }
            set {
                this.VideoLinkField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResHotelCode {
            get {
                return this.eResHotelCodeField;
            }
            set {
                this.eResHotelCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResRate1Code {
            get {
                return this.eResRate1CodeField;
            }
            set {
                this.eResRate1CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResRate2Code {
            get {
                return this.eResRate2CodeField;
            }
            set {
                this.eResRate2CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResRate3Code {
            get {
                return this.eResRate3CodeField;
            }
            set {
                this.eResRate3CodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string eResRoomCode {
            get {
                return this.eResRoomCodeField;
            }
            set {
                this.eResRoomCodeField = value;
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="WebRoomType.PolicySetup", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        [System.SerializableAttribute()]
        public partial struct PolicySetup : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            private string CancelChargeAfterField;
            
            private string CancelChargeBeforeField;
            
            private string CancelUntilField;
            
            private string MealPlanField;
            
            private int PolicySetupIDField;
            
            private int ProductTypeIDField;
            
            private int RateNameIDField;
            
            private int VenueIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string CancelChargeAfter {
                get {
                    return this.CancelChargeAfterField;
                }
                set {
                    this.CancelChargeAfterField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string CancelChargeBefore {
                get {
                    return this.CancelChargeBeforeField;
                }
                set {
                    this.CancelChargeBeforeField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string CancelUntil {
                get {
                    return this.CancelUntilField;
                }
                set {
                    this.CancelUntilField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string MealPlan {
                get {
                    return this.MealPlanField;
                }
                set {
                    this.MealPlanField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int PolicySetupID {
                get {
                    return this.PolicySetupIDField;
                }
                set {
                    this.PolicySetupIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int ProductTypeID {
                get {
                    return this.ProductTypeIDField;
                }
                set {
                    this.ProductTypeIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int RateNameID {
                get {
                    return this.RateNameIDField;
                }
                set {
                    this.RateNameIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int VenueID {
                get {
                    return this.VenueIDField;
                }
                set {
                    this.VenueIDField = value;
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="WebRoomType.RoomTypeBedSetup", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        [System.SerializableAttribute()]
        public partial struct RoomTypeBedSetup : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            private int BedSetupIDField;
            
            private string DescriptionField;
            
            private int PaxField;
            
            private bool PrivateBathroomField;
            
            private int ProductTypeIDField;
            
            private int QuantityField;
            
            private string SubRoomNoField;
            
            private string SubRoomTypeField;
            
            private int VenueIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int BedSetupID {
                get {
                    return this.BedSetupIDField;
                }
                set {
                    this.BedSetupIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string Description {
                get {
                    return this.DescriptionField;
                }
                set {
                    this.DescriptionField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int Pax {
                get {
                    return this.PaxField;
                }
                set {
                    this.PaxField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public bool PrivateBathroom {
                get {
                    return this.PrivateBathroomField;
                }
                set {
                    this.PrivateBathroomField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int ProductTypeID {
                get {
                    return this.ProductTypeIDField;
                }
                set {
                    this.ProductTypeIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int Quantity {
                get {
                    return this.QuantityField;
                }
                set {
                    this.QuantityField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string SubRoomNo {
                get {
                    return this.SubRoomNoField;
                }
                set {
                    this.SubRoomNoField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string SubRoomType {
                get {
                    return this.SubRoomTypeField;
                }
                set {
                    this.SubRoomTypeField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int VenueID {
                get {
                    return this.VenueIDField;
                }
                set {
                    this.VenueIDField = value;
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="WebRoomType.RoomTypeFacility", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        [System.SerializableAttribute()]
        public partial struct RoomTypeFacility : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            private int BookingComFacilityIDField;
            
            private string DescriptionField;
            
            private int RoomTypeFacilityIDField;
            
            private int TripAdvisorFacilityIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int BookingComFacilityID {
                get {
                    return this.BookingComFacilityIDField;
                }
                set {
                    this.BookingComFacilityIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string Description {
                get {
                    return this.DescriptionField;
                }
                set {
                    this.DescriptionField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int RoomTypeFacilityID {
                get {
                    return this.RoomTypeFacilityIDField;
                }
                set {
                    this.RoomTypeFacilityIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int TripAdvisorFacilityID {
                get {
                    return this.TripAdvisorFacilityIDField;
                }
                set {
                    this.TripAdvisorFacilityIDField = value;
                }
            }
        }
    }
}
