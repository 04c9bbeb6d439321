namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.PurchaseOrderDetailsStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct PurchaseOrderDetailsStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int ProductIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string RemarksField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal UnitsOrderedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal PriceInclField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool ExcludeTaxField;
            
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
            public string Remarks {
                get {
                    return this.RemarksField;
                }
                set {
                    this.RemarksField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal UnitsOrdered {
                get {
                    return this.UnitsOrderedField;
                }
                set {
                    this.UnitsOrderedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal PriceIncl {
                get {
                    return this.PriceInclField;
                }
                set {
                    this.PriceInclField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool ExcludeTax {
                get {
                    return this.ExcludeTaxField;
                }
                set {
                    this.ExcludeTaxField = value;
                }
            }
        }
    }
}
