namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.ReportStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct ReportStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mReportFavoriteIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<int> mReportsField;
            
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
            public int mReportFavoriteID {
                get {
                    return this.mReportFavoriteIDField;
                }
                set {
                    this.mReportFavoriteIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<int> mReports {
                get {
                    return this.mReportsField;
                }
                set {
                    this.mReportsField = value;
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
        }
    }
}
