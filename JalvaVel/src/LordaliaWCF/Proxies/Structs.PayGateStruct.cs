namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.PayGateStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct PayGateStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string ReferenceField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string CurrencyField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal AmountField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string EmailField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private SdlContact ContactField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int VenueIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int VenueID {
                get {
                    return this.VenueIDField;
                }
                set {
                    this.VenueIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public SdlContact Contact {
                get {
                    return this.ContactField;
                }
                set {
                    this.ContactField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Email {
                get {
                    return this.EmailField;
                }
                set {
                    this.EmailField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal Amount {
                get {
                    return this.AmountField;
                }
                set {
                    this.AmountField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Currency {
                get {
                    return this.CurrencyField;
                }
                set {
                    this.CurrencyField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Reference {
                get {
                    return this.ReferenceField;
                }
                set {
                    this.ReferenceField = value;
                }
            }
        }
    }
}
