namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.AccountingTransStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct AccountingTransStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string DescriptionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime CreatedDateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int TransactionIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int ReservationIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime BankDateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime EffectiveDateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int PaymentTypeIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal AmountField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string GuestNameField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string CompanyNameField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string CompanyName {
                get {
                    return this.CompanyNameField;
                }
                set {
                    this.CompanyNameField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string GuestName {
                get {
                    return this.GuestNameField;
                }
                set {
                    this.GuestNameField = value;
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
            public int PaymentTypeID {
                get {
                    return this.PaymentTypeIDField;
                }
                set {
                    this.PaymentTypeIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime EffectiveDate {
                get {
                    return this.EffectiveDateField;
                }
                set {
                    this.EffectiveDateField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime BankDate {
                get {
                    return this.BankDateField;
                }
                set {
                    this.BankDateField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ReservationID {
                get {
                    return this.ReservationIDField;
                }
                set {
                    this.ReservationIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int TransactionID {
                get {
                    return this.TransactionIDField;
                }
                set {
                    this.TransactionIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime CreatedDate {
                get {
                    return this.CreatedDateField;
                }
                set {
                    this.CreatedDateField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Description {
                get {
                    return this.DescriptionField;
                }
                set {
                    this.DescriptionField = value;
                }
            }
        }
    }
}
