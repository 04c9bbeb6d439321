namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.DBParam", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct DBParam : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private object ValueField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Data.SqlDbType DBTypeField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string NameField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Name {
                get {
                    return this.NameField;
                }
                set {
                    this.NameField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Data.SqlDbType DBType {
                get {
                    return this.DBTypeField;
                }
                set {
                    this.DBTypeField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public object Value {
                get {
                    return this.ValueField;
                }
                set {
                    this.ValueField = value;
                }
            }
        }
    }
}
