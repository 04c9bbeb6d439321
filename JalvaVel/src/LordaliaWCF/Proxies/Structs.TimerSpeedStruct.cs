namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.TimerSpeedStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct TimerSpeedStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string mDescriptionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mIntervalField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mInterval {
                get {
                    return this.mIntervalField;
                }
                set {
                    this.mIntervalField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string mDescription {
                get {
                    return this.mDescriptionField;
                }
                set {
                    this.mDescriptionField = value;
                }
            }
        }
    }
}
