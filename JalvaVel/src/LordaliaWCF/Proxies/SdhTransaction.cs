namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdhTransaction", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdhTransaction : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double Tax1PercField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Tax1IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime BankDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PackageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AmountInclLeviesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short QuantityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal UnitPriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short Child3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short Child2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short Child1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short AdultsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DateEffectiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommentsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CreditCardReferenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CRS_TransactionIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CRS_DateCreatedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal Tax1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LevyIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LevySource_TransactionIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TransactionIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ConfResIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AccountIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<SdhTransaction> LevyTransField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsCancelledField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ExpenseTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ReservationIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OriginalReservationIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PaymentTypeIDField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PaymentTypeID {
            get {
                return this.PaymentTypeIDField;
            }
            set {
                this.PaymentTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Amount {
            get {
                return this.AmountField;
            }
            set {
                this.AmountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int OriginalReservationID {
            get {
                return this.OriginalReservationIDField;
            }
            set {
                this.OriginalReservationIDField = value;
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
        public int ExpenseTypeID {
            get {
                return this.ExpenseTypeIDField;
            }
            set {
                this.ExpenseTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsCancelled {
            get {
                return this.IsCancelledField;
            }
            set {
                this.IsCancelledField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<SdhTransaction> LevyTrans {
            get {
                return this.LevyTransField;
            }
            set {
                this.LevyTransField = value;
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
        public int AccountID {
            get {
                return this.AccountIDField;
            }
            set {
                this.AccountIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ConfResID {
            get {
                return this.ConfResIDField;
            }
            set {
                this.ConfResIDField = value;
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
        public int TransactionID {
            get {
                return this.TransactionIDField;
            }
            set {
                this.TransactionIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LevySource_TransactionID {
            get {
                return this.LevySource_TransactionIDField;
            }
            set {
                this.LevySource_TransactionIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LevyID {
            get {
                return this.LevyIDField;
            }
            set {
                this.LevyIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Tax1 {
            get {
                return this.Tax1Field;
            }
            set {
                this.Tax1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CRS_DateCreated {
            get {
                return this.CRS_DateCreatedField;
            }
            set {
                this.CRS_DateCreatedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CRS_TransactionID {
            get {
                return this.CRS_TransactionIDField;
            }
            set {
                this.CRS_TransactionIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CreditCardReference {
            get {
                return this.CreditCardReferenceField;
            }
            set {
                this.CreditCardReferenceField = value;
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
        public string Comments {
            get {
                return this.CommentsField;
            }
            set {
                this.CommentsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateEffective {
            get {
                return this.DateEffectiveField;
            }
            set {
                this.DateEffectiveField = value;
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
        public decimal UnitPrice {
            get {
                return this.UnitPriceField;
            }
            set {
                this.UnitPriceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short Quantity {
            get {
                return this.QuantityField;
            }
            set {
                this.QuantityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal AmountInclLevies {
            get {
                return this.AmountInclLeviesField;
            }
            set {
                this.AmountInclLeviesField = value;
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
        public int PackageID {
            get {
                return this.PackageIDField;
            }
            set {
                this.PackageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime BankDate {
            get {
                return this.BankDateField;
            }
            set {
                this.BankDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Tax1ID {
            get {
                return this.Tax1IDField;
            }
            set {
                this.Tax1IDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double Tax1Perc {
            get {
                return this.Tax1PercField;
            }
            set {
                this.Tax1PercField = value;
            }
        }
    }
}
