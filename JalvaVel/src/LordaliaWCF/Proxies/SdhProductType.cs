namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdhProductType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdhProductType : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsAccommodationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsConferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool BlockPOSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string In1RoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string eResRoomCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxPaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PrinterField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CustomReportPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool UseCustomReportField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsInternetBlockedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool Is24HoursField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Enums.ProductTypeTypes ProductTypeTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductTypeIDField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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
        public Enums.ProductTypeTypes ProductTypeType {
            get {
                return this.ProductTypeTypeField;
            }
            set {
                this.ProductTypeTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Is24Hours {
            get {
                return this.Is24HoursField;
            }
            set {
                this.Is24HoursField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsInternetBlocked {
            get {
                return this.IsInternetBlockedField;
            }
            set {
                this.IsInternetBlockedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseCustomReport {
            get {
                return this.UseCustomReportField;
            }
            set {
                this.UseCustomReportField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CustomReportPath {
            get {
                return this.CustomReportPathField;
            }
            set {
                this.CustomReportPathField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Printer {
            get {
                return this.PrinterField;
            }
            set {
                this.PrinterField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.DescriptionField;
            }
            set {
                this.DescriptionField = value;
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
        public int MaxPax {
            get {
                return this.MaxPaxField;
            }
            set {
                this.MaxPaxField = value;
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
        public int VenueID {
            get {
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool BlockPOS {
            get {
                return this.BlockPOSField;
            }
            set {
                this.BlockPOSField = value;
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
        public bool IsConference {
            get {
                return this.IsConferenceField;
            }
            set {
                this.IsConferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAccommodation {
            get {
                return this.IsAccommodationField;
            }
            set {
                this.IsAccommodationField = value;
            }
        }
    }
}
