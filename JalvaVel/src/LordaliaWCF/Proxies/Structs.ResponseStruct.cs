namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.ResponseStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct ResponseStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            private int IDField;
            
            private bool ResultField;
            
            private string CaptionTextField;
            
            private string MessageTextField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ID {
                get {
                    return this.IDField;
                }
                set {
                    this.IDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool Result {
                get {
                    return this.ResultField;
                }
                set {
                    this.ResultField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string CaptionText {
                get {
                    return this.CaptionTextField;
                }
                set {
                    this.CaptionTextField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string MessageText {
                get {
                    return this.MessageTextField;
                }
                set {
                    this.MessageTextField = value;
                }
            }
        }
    }
}
