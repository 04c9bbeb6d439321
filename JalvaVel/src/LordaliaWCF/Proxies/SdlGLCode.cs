namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlGLCode", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlGLCode : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AccountingSystemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int GLCodeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int Purchase_ProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LevyIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ExpenseTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PaymentTypeIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReverseAccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool GenerateReversalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DefaultAccountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int GLPastelIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid InternalGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GLAccountDescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GLAccountField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GLAccount {
            get {
                return this.GLAccountField;
            }
            set {
                this.GLAccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GLAccountDescription {
            get {
                return this.GLAccountDescriptionField;
            }
            set {
                this.GLAccountDescriptionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid InternalGUID {
            get {
                return this.InternalGUIDField;
            }
            set {
                this.InternalGUIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GLPastelID {
            get {
                return this.GLPastelIDField;
            }
            set {
                this.GLPastelIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultAccount {
            get {
                return this.DefaultAccountField;
            }
            set {
                this.DefaultAccountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GenerateReversal {
            get {
                return this.GenerateReversalField;
            }
            set {
                this.GenerateReversalField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReverseAccount {
            get {
                return this.ReverseAccountField;
            }
            set {
                this.ReverseAccountField = value;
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
        public int PaymentTypeID {
            get {
                return this.PaymentTypeIDField;
            }
            set {
                this.PaymentTypeIDField = value;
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
        public int LevyID {
            get {
                return this.LevyIDField;
            }
            set {
                this.LevyIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Purchase_ProductID {
            get {
                return this.Purchase_ProductIDField;
            }
            set {
                this.Purchase_ProductIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GLCodeID {
            get {
                return this.GLCodeIDField;
            }
            set {
                this.GLCodeIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AccountingSystem {
            get {
                return this.AccountingSystemField;
            }
            set {
                this.AccountingSystemField = value;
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
    }
}
