namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.CategoryStoragePrinter", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct CategoryStoragePrinter : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int CategoryIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int StorageAreaIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int StorageAreaID {
                get {
                    return this.StorageAreaIDField;
                }
                set {
                    this.StorageAreaIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int CategoryID {
                get {
                    return this.CategoryIDField;
                }
                set {
                    this.CategoryIDField = value;
                }
            }
        }
    }
}
