namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.TaxInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct TaxInfo : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mRuleInclPackagesField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private double mRulePercentageField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private double mPercentageField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mNameField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsActiveField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mRuleDaysField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mRuleActiveField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mTaxIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mTaxID {
                get {
                    return this.mTaxIDField;
                }
                set {
                    this.mTaxIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mRuleActive {
                get {
                    return this.mRuleActiveField;
                }
                set {
                    this.mRuleActiveField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mRuleDays {
                get {
                    return this.mRuleDaysField;
                }
                set {
                    this.mRuleDaysField = value;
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
            public string mName {
                get {
                    return this.mNameField;
                }
                set {
                    this.mNameField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public double mPercentage {
                get {
                    return this.mPercentageField;
                }
                set {
                    this.mPercentageField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public double mRulePercentage {
                get {
                    return this.mRulePercentageField;
                }
                set {
                    this.mRulePercentageField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mRuleInclPackages {
                get {
                    return this.mRuleInclPackagesField;
                }
                set {
                    this.mRuleInclPackagesField = value;
                }
            }
        }
    }
}
