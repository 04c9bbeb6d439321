namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.GOSWebLinkData", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct GOSWebLinkData : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string VenueActivationTextField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string WebLinkField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string VenueActivationText {
                get {
                    return this.VenueActivationTextField;
                }
                set {
                    this.VenueActivationTextField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string WebLink {
                get {
                    return this.WebLinkField;
                }
                set {
                    this.WebLinkField = value;
                }
            }
        }
    }
}
