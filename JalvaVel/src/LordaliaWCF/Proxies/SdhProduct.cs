namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdhProduct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdhProduct : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsRecipeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool NeverSoldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool TransExistField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CanBePurchasedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PurchasedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsTaxableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MasterProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsStockItemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal CostPriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsSmallProductField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsBulkProductField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BookingIntervalIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EndTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StartTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double ProfitMarginField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductStatusIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DisplaySequenceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PostingsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ScaleProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BarCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal SalesQuantityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SmallUnitsProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsHiddenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SubCategoryIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MeasurementTypeIDField;
        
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
        public int MeasurementTypeID {
            get {
                return this.MeasurementTypeIDField;
            }
            set {
                this.MeasurementTypeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SubCategoryID {
            get {
                return this.SubCategoryIDField;
            }
            set {
                this.SubCategoryIDField = value;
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
        public bool IsHidden {
            get {
                return this.IsHiddenField;
            }
            set {
                this.IsHiddenField = value;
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
        public bool IsActive {
            get {
                return this.IsActiveField;
            }
            set {
                this.IsActiveField = value;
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
        public int SmallUnitsProductID {
            get {
                return this.SmallUnitsProductIDField;
            }
            set {
                this.SmallUnitsProductIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal SalesQuantity {
            get {
                return this.SalesQuantityField;
            }
            set {
                this.SalesQuantityField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BarCode {
            get {
                return this.BarCodeField;
            }
            set {
                this.BarCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ScaleProductID {
            get {
                return this.ScaleProductIDField;
            }
            set {
                this.ScaleProductIDField = value;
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
        public string Postings {
            get {
                return this.PostingsField;
            }
            set {
                this.PostingsField = value;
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
        public int ProductStatusID {
            get {
                return this.ProductStatusIDField;
            }
            set {
                this.ProductStatusIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double ProfitMargin {
            get {
                return this.ProfitMarginField;
            }
            set {
                this.ProfitMarginField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StartTime {
            get {
                return this.StartTimeField;
            }
            set {
                this.StartTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EndTime {
            get {
                return this.EndTimeField;
            }
            set {
                this.EndTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BookingIntervalID {
            get {
                return this.BookingIntervalIDField;
            }
            set {
                this.BookingIntervalIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsBulkProduct {
            get {
                return this.IsBulkProductField;
            }
            set {
                this.IsBulkProductField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSmallProduct {
            get {
                return this.IsSmallProductField;
            }
            set {
                this.IsSmallProductField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal CostPrice {
            get {
                return this.CostPriceField;
            }
            set {
                this.CostPriceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsStockItem {
            get {
                return this.IsStockItemField;
            }
            set {
                this.IsStockItemField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MasterProductID {
            get {
                return this.MasterProductIDField;
            }
            set {
                this.MasterProductIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsTaxable {
            get {
                return this.IsTaxableField;
            }
            set {
                this.IsTaxableField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Purchased {
            get {
                return this.PurchasedField;
            }
            set {
                this.PurchasedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CanBePurchased {
            get {
                return this.CanBePurchasedField;
            }
            set {
                this.CanBePurchasedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool TransExist {
            get {
                return this.TransExistField;
            }
            set {
                this.TransExistField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool NeverSold {
            get {
                return this.NeverSoldField;
            }
            set {
                this.NeverSoldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Price {
            get {
                return this.PriceField;
            }
            set {
                this.PriceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRecipe {
            get {
                return this.IsRecipeField;
            }
            set {
                this.IsRecipeField = value;
            }
        }
    }
}
