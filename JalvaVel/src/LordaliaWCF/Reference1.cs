namespace JalvaVel.LordaliaWCF {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlContactType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlContactType : JalvaVel.LordaliaWCF.SdlLookupElement {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ContactTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContactTypeNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DataFlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DisplayFlagField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasAddressDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasCommHistDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasEmployeeDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasFamilyDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasGeneralDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasInterestDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasProfileDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool hasTasksDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool mustDisplayField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ContactTypeID {
            get {
                return this.ContactTypeIDField;
            }
            set {
                this.ContactTypeIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactTypeName {
            get {
                return this.ContactTypeNameField;
            }
            set {
                this.ContactTypeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DataFlag {
            get {
                return this.DataFlagField;
            }
            set {
                this.DataFlagField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DisplayFlag {
            get {
                return this.DisplayFlagField;
            }
            set {
                this.DisplayFlagField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasAddressData {
            get {
                return this.hasAddressDataField;
            }
            set {
                this.hasAddressDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasCommHistData {
            get {
                return this.hasCommHistDataField;
            }
            set {
                this.hasCommHistDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasEmployeeData {
            get {
                return this.hasEmployeeDataField;
            }
            set {
                this.hasEmployeeDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasFamilyData {
            get {
                return this.hasFamilyDataField;
            }
            set {
                this.hasFamilyDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasGeneralData {
            get {
                return this.hasGeneralDataField;
            }
            set {
                this.hasGeneralDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasInterestData {
            get {
                return this.hasInterestDataField;
            }
            set {
                this.hasInterestDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasProfileData {
            get {
                return this.hasProfileDataField;
            }
            set {
                this.hasProfileDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool hasTasksData {
            get {
                return this.hasTasksDataField;
            }
            set {
                this.hasTasksDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool mustDisplay {
            get {
                return this.mustDisplayField;
            }
            set {
                this.mustDisplayField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlImage", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlImage : object, System.Runtime.Serialization.IExtensibleDataObject {
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int BDCTagIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Drawing.Bitmap ImageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ImageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsGalleryImageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsMainField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid WebGUIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Drawing.Bitmap Image {
            get {
                return this.ImageField;
            }
            set {
                this.ImageField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ImageID {
            get {
                return this.ImageIDField;
            }
            set {
                this.ImageIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsGalleryImage {
            get {
                return this.IsGalleryImageField;
            }
            set {
                this.IsGalleryImageField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsMain {
            get {
                return this.IsMainField;
            }
            set {
                this.IsMainField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int BDCTagID {
            get {
                return this.BDCTagIDField;
            }
            set {
                this.BDCTagIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid WebGUID {
            get {
                return this.WebGUIDField;
            }
            set {
                this.WebGUIDField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="StockClose.StockCloseListItem", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial struct StockCloseStockCloseListItem : System.Runtime.Serialization.IExtensibleDataObject {
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime CloseDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ClosingStockListIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CreatedUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CreatedUserIDField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime CloseDate {
            get {
                return this.CloseDateField;
            }
            set {
                this.CloseDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ClosingStockListID {
            get {
                return this.ClosingStockListIDField;
            }
            set {
                this.ClosingStockListIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CreatedUser {
            get {
                return this.CreatedUserField;
            }
            set {
                this.CreatedUserField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CreatedUserID {
            get {
                return this.CreatedUserIDField;
            }
            set {
                this.CreatedUserIDField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="StockCloseDetails.StockCloseByStorageAreaStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial struct StockCloseDetailsStockCloseByStorageAreaStruct : System.Runtime.Serialization.IExtensibleDataObject {
        [NonSerialized()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AverageSellingPriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal ClosingStockField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal CostPriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CountTransField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsRecipeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsSmallerUnitField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal IssuedStockField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaterProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal OpeningStockField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal PurchasedUnitsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RecievedFromStorageAreaIDsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal SalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SmallUnitProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal StockLossField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool StockUpdatedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int StorageAreaIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TransferedToStorageAreaIDsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal UnitsRecievedFromStorageAreaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal UnitsTransferedToStorageAreaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal VarianceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal VarianceCostPerUnitAvgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VarianceReasonField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal AverageSellingPrice {
            get {
                return this.AverageSellingPriceField;
            }
            set {
                this.AverageSellingPriceField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal ClosingStock {
            get {
                return this.ClosingStockField;
            }
            set {
                this.ClosingStockField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal CostPrice {
            get {
                return this.CostPriceField;
            }
            set {
                this.CostPriceField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CountTrans {
            get {
                return this.CountTransField;
            }
            set {
                this.CountTransField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRecipe {
            get {
                return this.IsRecipeField;
            }
            set {
                this.IsRecipeField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSmallerUnit {
            get {
                return this.IsSmallerUnitField;
            }
            set {
                this.IsSmallerUnitField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal IssuedStock {
            get {
                return this.IssuedStockField;
            }
            set {
                this.IssuedStockField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaterProductID {
            get {
                return this.MaterProductIDField;
            }
            set {
                this.MaterProductIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal OpeningStock {
            get {
                return this.OpeningStockField;
            }
            set {
                this.OpeningStockField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductID {
            get {
                return this.ProductIDField;
            }
            set {
                this.ProductIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.ProductNameField;
            }
            set {
                this.ProductNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PurchasedUnits {
            get {
                return this.PurchasedUnitsField;
            }
            set {
                this.PurchasedUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RecievedFromStorageAreaIDs {
            get {
                return this.RecievedFromStorageAreaIDsField;
            }
            set {
                this.RecievedFromStorageAreaIDsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Sales {
            get {
                return this.SalesField;
            }
            set {
                this.SalesField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SmallUnitProductID {
            get {
                return this.SmallUnitProductIDField;
            }
            set {
                this.SmallUnitProductIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal StockLoss {
            get {
                return this.StockLossField;
            }
            set {
                this.StockLossField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool StockUpdated {
            get {
                return this.StockUpdatedField;
            }
            set {
                this.StockUpdatedField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int StorageAreaID {
            get {
                return this.StorageAreaIDField;
            }
            set {
                this.StorageAreaIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TransferedToStorageAreaIDs {
            get {
                return this.TransferedToStorageAreaIDsField;
            }
            set {
                this.TransferedToStorageAreaIDsField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal UnitsRecievedFromStorageArea {
            get {
                return this.UnitsRecievedFromStorageAreaField;
            }
            set {
                this.UnitsRecievedFromStorageAreaField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal UnitsTransferedToStorageArea {
            get {
                return this.UnitsTransferedToStorageAreaField;
            }
            set {
                this.UnitsTransferedToStorageAreaField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Variance {
            get {
                return this.VarianceField;
            }
            set {
                this.VarianceField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal VarianceCostPerUnitAvg {
            get {
                return this.VarianceCostPerUnitAvgField;
            }
            set {
                this.VarianceCostPerUnitAvgField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VarianceReason {
            get {
                return this.VarianceReasonField;
            }
            set {
                this.VarianceReasonField = value;
            }
        }
    }
}
