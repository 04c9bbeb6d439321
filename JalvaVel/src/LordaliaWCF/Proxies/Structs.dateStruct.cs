namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.dateStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct dateStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mMonthField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mYearField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsValidField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mLinkDaysField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mMonth {
                get {
                    return this.mMonthField;
                }
                set {
                    this.mMonthField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mYear {
                get {
                    return this.mYearField;
                }
                set {
                    this.mYearField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mIsValid {
                get {
                    return this.mIsValidField;
                }
                set {
                    this.mIsValidField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mLinkDays {
                get {
                    return this.mLinkDaysField;
                }
                set {
                    this.mLinkDaysField = value;
                }
            }
        }
    }
}
