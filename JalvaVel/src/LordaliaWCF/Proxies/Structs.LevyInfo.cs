namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.LevyInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct LevyInfo : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsActiveField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mTransExistField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mNameField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mDescriptionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private Enums.LevyAmountTypes mAmountTypeField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mLevyIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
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
            public Enums.LevyAmountTypes mAmountType {
                get {
                    return this.mAmountTypeField;
                }
                set {
                    this.mAmountTypeField = value;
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
            public string mName {
                get {
                    return this.mNameField;
                }
                set {
                    this.mNameField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mTransExist {
                get {
                    return this.mTransExistField;
                }
                set {
                    this.mTransExistField = value;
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
        }
    }
}
