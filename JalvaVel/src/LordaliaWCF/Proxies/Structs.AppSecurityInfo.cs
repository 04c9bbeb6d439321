namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.AppSecurityInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct AppSecurityInfo : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mHeaderField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mDescriptionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mAppSecuretyIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mNameField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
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
            public int mAppSecuretyID {
                get {
                    return this.mAppSecuretyIDField;
                }
                set {
                    this.mAppSecuretyIDField = value;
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
            public string mHeader {
                get {
                    return this.mHeaderField;
                }
                set {
                    this.mHeaderField = value;
                }
            }
        }
    }
}
