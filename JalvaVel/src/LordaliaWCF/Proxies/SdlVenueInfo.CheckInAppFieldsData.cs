namespace JalvaVel.LordaliaWCF {
    
    public partial class SdlVenueInfo {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="SdlVenueInfo.CheckInAppFieldsData", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct CheckInAppFieldsData : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string DescriptionField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int DisplayOrderField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool EnforcedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool VisibleField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int CheckInFieldIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int CheckInFieldID {
                get {
                    return this.CheckInFieldIDField;
                }
                set {
                    this.CheckInFieldIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool Visible {
                get {
                    return this.VisibleField;
                }
                set {
                    this.VisibleField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool Enforced {
                get {
                    return this.EnforcedField;
                }
                set {
                    this.EnforcedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int DisplayOrder {
                get {
                    return this.DisplayOrderField;
                }
                set {
                    this.DisplayOrderField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Description {
                get {
                    return this.DescriptionField;
                }
                set {
                    this.DescriptionField = value;
                }
            }
        }
    }
}
