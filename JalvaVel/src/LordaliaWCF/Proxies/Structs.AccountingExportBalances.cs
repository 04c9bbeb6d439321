namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.AccountingExportBalances", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct AccountingExportBalances : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime CloseDateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime PrevCloseDateField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime PrevCloseDate {
                get {
                    return this.PrevCloseDateField;
                }
                set {
                    this.PrevCloseDateField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime CloseDate {
                get {
                    return this.CloseDateField;
                }
                set {
                    this.CloseDateField = value;
                }
            }
        }
    }
}
