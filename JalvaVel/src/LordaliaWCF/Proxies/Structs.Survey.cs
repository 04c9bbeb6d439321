namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.Survey", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct Survey : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float ServiceScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float ComfortScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float ValueScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float StaffScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float LocationScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float FacilitiesScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float CleanScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private float ReviewScoreField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string ReviewHeaderField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime CompletedDateField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool ReviewerIsGeniusField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string ReviewerField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string SourceField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string NegativeField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string PositiveField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int RepliedUserIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.DateTime DateRepliedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string ReplyField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Reply {
                get {
                    return this.ReplyField;
                }
                set {
                    this.ReplyField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime DateReplied {
                get {
                    return this.DateRepliedField;
                }
                set {
                    this.DateRepliedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int RepliedUserID {
                get {
                    return this.RepliedUserIDField;
                }
                set {
                    this.RepliedUserIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Positive {
                get {
                    return this.PositiveField;
                }
                set {
                    this.PositiveField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Negative {
                get {
                    return this.NegativeField;
                }
                set {
                    this.NegativeField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Source {
                get {
                    return this.SourceField;
                }
                set {
                    this.SourceField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string Reviewer {
                get {
                    return this.ReviewerField;
                }
                set {
                    this.ReviewerField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool ReviewerIsGenius {
                get {
                    return this.ReviewerIsGeniusField;
                }
                set {
                    this.ReviewerIsGeniusField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.DateTime CompletedDate {
                get {
                    return this.CompletedDateField;
                }
                set {
                    this.CompletedDateField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string ReviewHeader {
                get {
                    return this.ReviewHeaderField;
                }
                set {
                    this.ReviewHeaderField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float ReviewScore {
                get {
                    return this.ReviewScoreField;
                }
                set {
                    this.ReviewScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float CleanScore {
                get {
                    return this.CleanScoreField;
                }
                set {
                    this.CleanScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float FacilitiesScore {
                get {
                    return this.FacilitiesScoreField;
                }
                set {
                    this.FacilitiesScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float LocationScore {
                get {
                    return this.LocationScoreField;
                }
                set {
                    this.LocationScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float StaffScore {
                get {
                    return this.StaffScoreField;
                }
                set {
                    this.StaffScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float ValueScore {
                get {
                    return this.ValueScoreField;
                }
                set {
                    this.ValueScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float ComfortScore {
                get {
                    return this.ComfortScoreField;
                }
                set {
                    this.ComfortScoreField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public float ServiceScore {
                get {
                    return this.ServiceScoreField;
                }
                set {
                    this.ServiceScoreField = value;
                }
            }
        }
    }
}
