namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlContact", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlContact : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int relationshipTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CountryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AddressPostalCntryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactText2IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactText1IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsCRSContactField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool RedFlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PassportNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IDNoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CCardExpYearField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CCardExpMonthField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CCardCVVCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CCardHolderNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CCardNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CCardTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommentField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CarRegistration1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool birthDateKnownField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime BirthdateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FaxNumberHomeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TelNumberHomeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TitleIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool anniversaryKnownField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime anniversaryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCntryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalProvField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostalAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FaxNumberWorkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TelNumberWorkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EmailAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int accountIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TelNumberCellField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LastnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FirstnameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Firstname {
            get {
                return this.FirstnameField;
            }
            set {
                this.FirstnameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Lastname {
            get {
                return this.LastnameField;
            }
            set {
                this.LastnameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TelNumberCell {
            get {
                return this.TelNumberCellField;
            }
            set {
                this.TelNumberCellField = value;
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
        public int accountID {
            get {
                return this.accountIDField;
            }
            set {
                this.accountIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EmailAddress {
            get {
                return this.EmailAddressField;
            }
            set {
                this.EmailAddressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TelNumberWork {
            get {
                return this.TelNumberWorkField;
            }
            set {
                this.TelNumberWorkField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FaxNumberWork {
            get {
                return this.FaxNumberWorkField;
            }
            set {
                this.FaxNumberWorkField = value;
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
        public int ContactTypeID {
            get {
                return this.ContactTypeIDField;
            }
            set {
                this.ContactTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime anniversary {
            get {
                return this.anniversaryField;
            }
            set {
                this.anniversaryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool anniversaryKnown {
            get {
                return this.anniversaryKnownField;
            }
            set {
                this.anniversaryKnownField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TitleID {
            get {
                return this.TitleIDField;
            }
            set {
                this.TitleIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TelNumberHome {
            get {
                return this.TelNumberHomeField;
            }
            set {
                this.TelNumberHomeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FaxNumberHome {
            get {
                return this.FaxNumberHomeField;
            }
            set {
                this.FaxNumberHomeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime Birthdate {
            get {
                return this.BirthdateField;
            }
            set {
                this.BirthdateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool birthDateKnown {
            get {
                return this.birthDateKnownField;
            }
            set {
                this.birthDateKnownField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CarRegistration1 {
            get {
                return this.CarRegistration1Field;
            }
            set {
                this.CarRegistration1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Comment {
            get {
                return this.CommentField;
            }
            set {
                this.CommentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CCardTypeID {
            get {
                return this.CCardTypeIDField;
            }
            set {
                this.CCardTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CCardNumber {
            get {
                return this.CCardNumberField;
            }
            set {
                this.CCardNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CCardHolderName {
            get {
                return this.CCardHolderNameField;
            }
            set {
                this.CCardHolderNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CCardCVVCode {
            get {
                return this.CCardCVVCodeField;
            }
            set {
                this.CCardCVVCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CCardExpMonth {
            get {
                return this.CCardExpMonthField;
            }
            set {
                this.CCardExpMonthField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CCardExpYear {
            get {
                return this.CCardExpYearField;
            }
            set {
                this.CCardExpYearField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IDNo {
            get {
                return this.IDNoField;
            }
            set {
                this.IDNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PassportNo {
            get {
                return this.PassportNoField;
            }
            set {
                this.PassportNoField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RedFlag {
            get {
                return this.RedFlagField;
            }
            set {
                this.RedFlagField = value;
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
        public bool IsCRSContact {
            get {
                return this.IsCRSContactField;
            }
            set {
                this.IsCRSContactField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ContactText1ID {
            get {
                return this.ContactText1IDField;
            }
            set {
                this.ContactText1IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ContactText2ID {
            get {
                return this.ContactText2IDField;
            }
            set {
                this.ContactText2IDField = value;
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
        public int CountryID {
            get {
                return this.CountryIDField;
            }
            set {
                this.CountryIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int relationshipTypeID {
            get {
                return this.relationshipTypeIDField;
            }
            set {
                this.relationshipTypeIDField = value;
            }
        }
    }
}
