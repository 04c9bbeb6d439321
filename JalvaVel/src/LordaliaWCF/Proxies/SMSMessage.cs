namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SMSMessage", Namespace="http://schemas.datacontract.org/2004/07/LANREVO.SMSService")]
    public partial class SMSMessage : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<SMSRecipient> recipientFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dataFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int tTLFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dataClassFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dataEncodingFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dataHeaderFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<System.TimeSpan> toSendDateFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int typeFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string appBuildFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string appVersionFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string appNameFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string passwordFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string sMSCIDFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string senderIDFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string senderEMailFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string senderNameFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string customerIDFieldField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string customerIDField {
            get {
                return this.customerIDFieldField;
            }
            set {
                this.customerIDFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string senderNameField {
            get {
                return this.senderNameFieldField;
            }
            set {
                this.senderNameFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string senderEMailField {
            get {
                return this.senderEMailFieldField;
            }
            set {
                this.senderEMailFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string senderIDField {
            get {
                return this.senderIDFieldField;
            }
            set {
                this.senderIDFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sMSCIDField {
            get {
                return this.sMSCIDFieldField;
            }
            set {
                this.sMSCIDFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string passwordField {
            get {
                return this.passwordFieldField;
            }
            set {
                this.passwordFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string appNameField {
            get {
                return this.appNameFieldField;
            }
            set {
                this.appNameFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string appVersionField {
            get {
                return this.appVersionFieldField;
            }
            set {
                this.appVersionFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string appBuildField {
            get {
                return this.appBuildFieldField;
            }
            set {
                this.appBuildFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int typeField {
            get {
                return this.typeFieldField;
            }
            set {
                this.typeFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<System.TimeSpan> toSendDateField {
            get {
                return this.toSendDateFieldField;
            }
            set {
                this.toSendDateFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string dataHeaderField {
            get {
                return this.dataHeaderFieldField;
            }
            set {
                this.dataHeaderFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string dataEncodingField {
            get {
                return this.dataEncodingFieldField;
            }
            set {
                this.dataEncodingFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string dataClassField {
            get {
                return this.dataClassFieldField;
            }
            set {
                this.dataClassFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int tTLField {
            get {
                return this.tTLFieldField;
            }
            set {
                this.tTLFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string dataField {
            get {
                return this.dataFieldField;
            }
            set {
                this.dataFieldField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<SMSRecipient> recipientField {
            get {
                return this.recipientFieldField;
            }
            set {
                this.recipientFieldField = value;
            }
        }
    }
}
