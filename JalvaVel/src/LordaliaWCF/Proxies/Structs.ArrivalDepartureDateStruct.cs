namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.ArrivalDepartureDateStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct ArrivalDepartureDateStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime DepartureDateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime ArrivalDateField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime ArrivalDate {
                get {
                    return this.ArrivalDateField;
                }
                set {
                    this.ArrivalDateField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime DepartureDate {
                get {
                    return this.DepartureDateField;
                }
                set {
                    this.DepartureDateField = value;
                }
            }
        }
    }
}
