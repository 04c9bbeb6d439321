namespace JalvaVel.LordaliaWCF {
    
    public partial class SdhTransaction {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="SdhTransaction.sTransDispInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct sTransDispInfo : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mBankDateShortField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mExpenseTypeIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mPaymentTypeIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<SdhTransaction> mTransactsField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mLevyIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal mLevyTaxesField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal mTaxField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal mAmountField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mDescriptionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mDateEffectiveShortField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mProductIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal mLeviesField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal mLevies {
                get {
                    return this.mLeviesField;
                }
                set {
                    this.mLeviesField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mProductID {
                get {
                    return this.mProductIDField;
                }
                set {
                    this.mProductIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string mDateEffectiveShort {
                get {
                    return this.mDateEffectiveShortField;
                }
                set {
                    this.mDateEffectiveShortField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string mDescription {
                get {
                    return this.mDescriptionField;
                }
                set {
                    this.mDescriptionField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal mAmount {
                get {
                    return this.mAmountField;
                }
                set {
                    this.mAmountField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal mTax {
                get {
                    return this.mTaxField;
                }
                set {
                    this.mTaxField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal mLevyTaxes {
                get {
                    return this.mLevyTaxesField;
                }
                set {
                    this.mLevyTaxesField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mLevyID {
                get {
                    return this.mLevyIDField;
                }
                set {
                    this.mLevyIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<SdhTransaction> mTransacts {
                get {
                    return this.mTransactsField;
                }
                set {
                    this.mTransactsField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mPaymentTypeID {
                get {
                    return this.mPaymentTypeIDField;
                }
                set {
                    this.mPaymentTypeIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mExpenseTypeID {
                get {
                    return this.mExpenseTypeIDField;
                }
                set {
                    this.mExpenseTypeIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string mBankDateShort {
                get {
                    return this.mBankDateShortField;
                }
                set {
                    this.mBankDateShortField = value;
                }
            }
        }
    }
}
