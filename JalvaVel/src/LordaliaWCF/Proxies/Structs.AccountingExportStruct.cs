namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.AccountingExportStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct AccountingExportStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<AccountingTransStruct> TransactionsField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private AccountingExportBalances BalancesField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public AccountingExportBalances Balances {
                get {
                    return this.BalancesField;
                }
                set {
                    this.BalancesField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<AccountingTransStruct> Transactions {
                get {
                    return this.TransactionsField;
                }
                set {
                    this.TransactionsField = value;
                }
            }
        }
    }
}
