namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Column", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class Column : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int mLengthField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string mDataTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string mNameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string mName {
            get {
                return this.mNameField;
            }
            set {
                this.mNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string mDataType {
            get {
                return this.mDataTypeField;
            }
            set {
                this.mDataTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int mLength {
            get {
                return this.mLengthField;
            }
            set {
                this.mLengthField = value;
            }
        }
    }
}
