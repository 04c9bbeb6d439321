namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.POSRemoteRes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct POSRemoteRes : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool PostCasualSalesField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Net.IPAddress IPAddressField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Net.IPAddress IPAddress {
                get {
                    return this.IPAddressField;
                }
                set {
                    this.IPAddressField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool PostCasualSales {
                get {
                    return this.PostCasualSalesField;
                }
                set {
                    this.PostCasualSalesField = value;
                }
            }
        }
    }
}
