namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.RoomStatusStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct RoomStatusStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int ProductStatusIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int ProductIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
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
            public int ProductStatusID {
                get {
                    return this.ProductStatusIDField;
                }
                set {
                    this.ProductStatusIDField = value;
                }
            }
        }
    }
}
