namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Devices.DeviceExecuteInfo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial struct DevicesDeviceExecuteInfo : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExecuteMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool MayExecuteField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool MayExecute {
            get {
                return this.MayExecuteField;
            }
            set {
                this.MayExecuteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExecuteMessage {
            get {
                return this.ExecuteMessageField;
            }
            set {
                this.ExecuteMessageField = value;
            }
        }
    }
}
