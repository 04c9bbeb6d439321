namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.BillingAccountDetails", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct BillingAccountDetails : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool IsContactField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool IsAllInvoicedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal BalanceField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int IDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ID {
                get {
                    return this.IDField;
                }
                set {
                    this.IDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal Balance {
                get {
                    return this.BalanceField;
                }
                set {
                    this.BalanceField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool IsAllInvoiced {
                get {
                    return this.IsAllInvoicedField;
                }
                set {
                    this.IsAllInvoicedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool IsContact {
                get {
                    return this.IsContactField;
                }
                set {
                    this.IsContactField = value;
                }
            }
        }
    }
}
