namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdhCustomRate", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdhCustomRate : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CustomRateIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal Child1ppField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal Child2ppField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal Child3ppField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal AdultppField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short RateTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal UnitField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Unit {
            get {
                return this.UnitField;
            }
            set {
                this.UnitField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public short RateType {
            get {
                return this.RateTypeField;
            }
            set {
                this.RateTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Adultpp {
            get {
                return this.AdultppField;
            }
            set {
                this.AdultppField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Child1pp {
            get {
                return this.Child1ppField;
            }
            set {
                this.Child1ppField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Child2pp {
            get {
                return this.Child2ppField;
            }
            set {
                this.Child2ppField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal Child3pp {
            get {
                return this.Child3ppField;
            }
            set {
                this.Child3ppField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CustomRateID {
            get {
                return this.CustomRateIDField;
            }
            set {
                this.CustomRateIDField = value;
            }
        }
    }
}
