namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SMSRecipient", Namespace="http://schemas.datacontract.org/2004/07/LANREVO.SMSService")]
    public partial class SMSRecipient : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int seq_NoFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string mobileFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nameFieldField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string nameField {
            get {
                return this.nameFieldField;
            }
            set {
                this.nameFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string mobileField {
            get {
                return this.mobileFieldField;
            }
            set {
                this.mobileFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int seq_NoField {
            get {
                return this.seq_NoFieldField;
            }
            set {
                this.seq_NoFieldField = value;
            }
        }
    }
}
