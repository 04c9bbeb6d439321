namespace JalvaVel.LordaliaWCF {
    
    public partial class SdhMonthRates {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="SdhMonthRates.kRateVals", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial class kRateVals : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mChild3ppField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mChild2ppField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mChild1ppField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdultppField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mUnitField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mChild3Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mChild2Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mChild1Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult9pField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult8Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult7Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult6Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult5Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult4Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult3Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult2Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<decimal> mAdult1Field;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<int> mQuantityField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private System.Collections.Generic.List<int> mChargeExtrasOnField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsPackageField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private bool mIsActiveField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mRateNameIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mRateTypeField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mYearField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mMonthField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mVenueIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mMonthRateIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mProductTypeIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int mProductIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mProductID {
                get {
                    return this.mProductIDField;
                }
                set {
                    this.mProductIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mProductTypeID {
                get {
                    return this.mProductTypeIDField;
                }
                set {
                    this.mProductTypeIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mMonthRateID {
                get {
                    return this.mMonthRateIDField;
                }
                set {
                    this.mMonthRateIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mVenueID {
                get {
                    return this.mVenueIDField;
                }
                set {
                    this.mVenueIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mMonth {
                get {
                    return this.mMonthField;
                }
                set {
                    this.mMonthField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mYear {
                get {
                    return this.mYearField;
                }
                set {
                    this.mYearField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mRateType {
                get {
                    return this.mRateTypeField;
                }
                set {
                    this.mRateTypeField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int mRateNameID {
                get {
                    return this.mRateNameIDField;
                }
                set {
                    this.mRateNameIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mIsActive {
                get {
                    return this.mIsActiveField;
                }
                set {
                    this.mIsActiveField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public bool mIsPackage {
                get {
                    return this.mIsPackageField;
                }
                set {
                    this.mIsPackageField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<int> mChargeExtrasOn {
                get {
                    return this.mChargeExtrasOnField;
                }
                set {
                    this.mChargeExtrasOnField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<int> mQuantity {
                get {
                    return this.mQuantityField;
                }
                set {
                    this.mQuantityField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult1 {
                get {
                    return this.mAdult1Field;
                }
                set {
                    this.mAdult1Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult2 {
                get {
                    return this.mAdult2Field;
                }
                set {
                    this.mAdult2Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult3 {
                get {
                    return this.mAdult3Field;
                }
                set {
                    this.mAdult3Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult4 {
                get {
                    return this.mAdult4Field;
                }
                set {
                    this.mAdult4Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult5 {
                get {
                    return this.mAdult5Field;
                }
                set {
                    this.mAdult5Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult6 {
                get {
                    return this.mAdult6Field;
                }
                set {
                    this.mAdult6Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult7 {
                get {
                    return this.mAdult7Field;
                }
                set {
                    this.mAdult7Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult8 {
                get {
                    return this.mAdult8Field;
                }
                set {
                    this.mAdult8Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdult9p {
                get {
                    return this.mAdult9pField;
                }
                set {
                    this.mAdult9pField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mChild1 {
                get {
                    return this.mChild1Field;
                }
                set {
                    this.mChild1Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mChild2 {
                get {
                    return this.mChild2Field;
                }
                set {
                    this.mChild2Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mChild3 {
                get {
                    return this.mChild3Field;
                }
                set {
                    this.mChild3Field = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mUnit {
                get {
                    return this.mUnitField;
                }
                set {
                    this.mUnitField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mAdultpp {
                get {
                    return this.mAdultppField;
                }
                set {
                    this.mAdultppField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mChild1pp {
                get {
                    return this.mChild1ppField;
                }
                set {
                    this.mChild1ppField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mChild2pp {
                get {
                    return this.mChild2ppField;
                }
                set {
                    this.mChild2ppField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public System.Collections.Generic.List<decimal> mChild3pp {
                get {
                    return this.mChild3ppField;
                }
                set {
                    this.mChild3ppField = value;
                }
            }
        }
    }
}
