namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlAccount", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlAccount : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int accountTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string companyRegNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AddressPostalCntryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float DepositPercentageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCntryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalProvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VATRegNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool TaxedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string emailAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string faxNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string telNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string cellNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int defaultContactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int accountIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int accountID {
            get {
                return this.accountIDField;
            }
            set {
                this.accountIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int defaultContactID {
            get {
                return this.defaultContactIDField;
            }
            set {
                this.defaultContactIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cellNo {
            get {
                return this.cellNoField;
            }
            set {
                this.cellNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string telNo {
            get {
                return this.telNoField;
            }
            set {
                this.telNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string faxNo {
            get {
                return this.faxNoField;
            }
            set {
                this.faxNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string emailAddress {
            get {
                return this.emailAddressField;
            }
            set {
                this.emailAddressField = value;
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
        public bool Taxed {
            get {
                return this.TaxedField;
            }
            set {
                this.TaxedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VATRegNumber {
            get {
                return this.VATRegNumberField;
            }
            set {
                this.VATRegNumberField = value;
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
        public string AddressPostalCntry {
            get {
                return this.AddressPostalCntryField;
            }
            set {
                this.AddressPostalCntryField = value;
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
        public string CompanyName {
            get {
                return this.CompanyNameField;
            }
            set {
                this.CompanyNameField = value;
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
        public int AddressPostalCntryID {
            get {
                return this.AddressPostalCntryIDField;
            }
            set {
                this.AddressPostalCntryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string companyRegNumber {
            get {
                return this.companyRegNumberField;
            }
            set {
                this.companyRegNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int accountTypeID {
            get {
                return this.accountTypeIDField;
            }
            set {
                this.accountTypeIDField = value;
            }
        }
    }
}
