namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GoodsReceivedHeader", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class GoodsReceivedHeader : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DeliveryDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double TaxPercentageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VenueAccountNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private SdlAccount SupplierField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double SupplierDiscountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int StorageAreaIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OrderNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InvoiceNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DiscountInclTaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DeliveryIncludeTaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool InvoiceInclTaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal DeliveryTaxAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal DeliveryCostField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal DeliveryCost {
            get {
                return this.DeliveryCostField;
            }
            set {
                this.DeliveryCostField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal DeliveryTaxAmount {
            get {
                return this.DeliveryTaxAmountField;
            }
            set {
                this.DeliveryTaxAmountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool InvoiceInclTax {
            get {
                return this.InvoiceInclTaxField;
            }
            set {
                this.InvoiceInclTaxField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DeliveryIncludeTax {
            get {
                return this.DeliveryIncludeTaxField;
            }
            set {
                this.DeliveryIncludeTaxField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DiscountInclTax {
            get {
                return this.DiscountInclTaxField;
            }
            set {
                this.DiscountInclTaxField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InvoiceNumber {
            get {
                return this.InvoiceNumberField;
            }
            set {
                this.InvoiceNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OrderNumber {
            get {
                return this.OrderNumberField;
            }
            set {
                this.OrderNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int StorageAreaID {
            get {
                return this.StorageAreaIDField;
            }
            set {
                this.StorageAreaIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double SupplierDiscount {
            get {
                return this.SupplierDiscountField;
            }
            set {
                this.SupplierDiscountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SdlAccount Supplier {
            get {
                return this.SupplierField;
            }
            set {
                this.SupplierField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VenueAccountNumber {
            get {
                return this.VenueAccountNumberField;
            }
            set {
                this.VenueAccountNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double TaxPercentage {
            get {
                return this.TaxPercentageField;
            }
            set {
                this.TaxPercentageField = value;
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
        public System.DateTime DeliveryDate {
            get {
                return this.DeliveryDateField;
            }
            set {
                this.DeliveryDateField = value;
            }
        }
    }
}
