namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdhProductStatus", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdhProductStatus : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool OnCheckOutField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ProductStatusIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool OnCheckInField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool OnCheckIn {
            get {
                return this.OnCheckInField;
            }
            set {
                this.OnCheckInField = value;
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
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool OnCheckOut {
            get {
                return this.OnCheckOutField;
            }
            set {
                this.OnCheckOutField = value;
            }
        }
    }
}
