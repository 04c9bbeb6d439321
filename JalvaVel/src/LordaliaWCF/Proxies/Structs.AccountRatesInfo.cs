namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.AccountRatesInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct AccountRatesInfo : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsDefaultRateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mCommDeductedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private double mCommissionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mRateNameIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mAccountIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mAgentRateIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mAgentRateID {
                get {
                    return this.mAgentRateIDField;
                }
                set {
                    this.mAgentRateIDField = value;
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
            public int mRateNameID {
                get {
                    return this.mRateNameIDField;
                }
                set {
                    this.mRateNameIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public double mCommission {
                get {
                    return this.mCommissionField;
                }
                set {
                    this.mCommissionField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mCommDeducted {
                get {
                    return this.mCommDeductedField;
                }
                set {
                    this.mCommDeductedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mIsDefaultRate {
                get {
                    return this.mIsDefaultRateField;
                }
                set {
                    this.mIsDefaultRateField = value;
                }
            }
        }
    }
}
