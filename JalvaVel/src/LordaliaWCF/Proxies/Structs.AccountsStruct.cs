namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.AccountsStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct AccountsStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mAccountTypeIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsActiveField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mNameField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mTaxedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float mDepositPercField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mAccountIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mAccountID {
                get {
                    return this.mAccountIDField;
                }
                set {
                    this.mAccountIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float mDepositPerc {
                get {
                    return this.mDepositPercField;
                }
                set {
                    this.mDepositPercField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mTaxed {
                get {
                    return this.mTaxedField;
                }
                set {
                    this.mTaxedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string mName {
                get {
                    return this.mNameField;
                }
                set {
                    this.mNameField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mIsActive {
                get {
                    return this.mIsActiveField;
                }
                set {
                    this.mIsActiveField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mAccountTypeID {
                get {
                    return this.mAccountTypeIDField;
                }
                set {
                    this.mAccountTypeIDField = value;
                }
            }
        }
    }
}
