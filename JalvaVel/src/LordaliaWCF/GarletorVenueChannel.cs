namespace JalvaVel.LordaliaWCF {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="GarletorVenueChannel", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public class GarletorVenueChannel : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AcceptedContractField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ChannelIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal CommAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal CommMonthlyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float CommissionPercField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyIncludedPriceTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyIncludedPriceText2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyIncludedPriceText3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyIncludedPriceText4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyRateNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyRateName2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyRateName3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyRateName4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CompanyRateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CompanyRateNameID2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CompanyRateNameID3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CompanyRateNameID4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CurrencySymbolField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private float DepositPercField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FacebookPageIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IncludedPriceTextField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IncludedPriceText2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IncludedPriceText3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IncludedPriceText4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IntegratorIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RateNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RateName2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RateName3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RateName4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameID2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameID3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int RateNameID4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<VenueChannelRatesStruct>  RatesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SaveCommsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SpecialsApplyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SpecialsApply2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SpecialsApply3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SpecialsApply4Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int VenueIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AcceptedContract {
            get {
                return this.AcceptedContractField;
            }
            set {
                this.AcceptedContractField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ChannelID {
            get {
                return this.ChannelIDField;
            }
            set {
                this.ChannelIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal CommAmount {
            get {
                return this.CommAmountField;
            }
            set {
                this.CommAmountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal CommMonthly {
            get {
                return this.CommMonthlyField;
            }
            set {
                this.CommMonthlyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float CommissionPerc {
            get {
                return this.CommissionPercField;
            }
            set {
                this.CommissionPercField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyIncludedPriceText {
            get {
                return this.CompanyIncludedPriceTextField;
            }
            set {
                this.CompanyIncludedPriceTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyIncludedPriceText2 {
            get {
                return this.CompanyIncludedPriceText2Field;
            }
            set {
                this.CompanyIncludedPriceText2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyIncludedPriceText3 {
            get {
                return this.CompanyIncludedPriceText3Field;
            }
            set {
                this.CompanyIncludedPriceText3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyIncludedPriceText4 {
            get {
                return this.CompanyIncludedPriceText4Field;
            }
            set {
                this.CompanyIncludedPriceText4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyRateName {
            get {
                return this.CompanyRateNameField;
            }
            set {
                this.CompanyRateNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyRateName2 {
            get {
                return this.CompanyRateName2Field;
            }
            set {
                this.CompanyRateName2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyRateName3 {
            get {
                return this.CompanyRateName3Field;
            }
            set {
                this.CompanyRateName3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyRateName4 {
            get {
                return this.CompanyRateName4Field;
            }
            set {
                this.CompanyRateName4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CompanyRateNameID {
            get {
                return this.CompanyRateNameIDField;
            }
            set {
                this.CompanyRateNameIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CompanyRateNameID2 {
            get {
                return this.CompanyRateNameID2Field;
            }
            set {
                this.CompanyRateNameID2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CompanyRateNameID3 {
            get {
                return this.CompanyRateNameID3Field;
            }
            set {
                this.CompanyRateNameID3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CompanyRateNameID4 {
            get {
                return this.CompanyRateNameID4Field;
            }
            set {
                this.CompanyRateNameID4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrencySymbol {
            get {
                return this.CurrencySymbolField;
            }
            set {
                this.CurrencySymbolField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public float DepositPerc {
            get {
                return this.DepositPercField;
            }
            set {
                this.DepositPercField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FacebookPageID {
            get {
                return this.FacebookPageIDField;
            }
            set {
                this.FacebookPageIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IncludedPriceText {
            get {
                return this.IncludedPriceTextField;
            }
            set {
                this.IncludedPriceTextField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IncludedPriceText2 {
            get {
                return this.IncludedPriceText2Field;
            }
            set {
                this.IncludedPriceText2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IncludedPriceText3 {
            get {
                return this.IncludedPriceText3Field;
            }
            set {
                this.IncludedPriceText3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IncludedPriceText4 {
            get {
                return this.IncludedPriceText4Field;
            }
            set {
                this.IncludedPriceText4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int IntegratorID {
            get {
                return this.IntegratorIDField;
            }
            set {
                this.IntegratorIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RateName {
            get {
                return this.RateNameField;
            }
            set {
                this.RateNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RateName2 {
            get {
                return this.RateName2Field;
            }
            set {
                this.RateName2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RateName3 {
            get {
                return this.RateName3Field;
            }
            set {
                this.RateName3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RateName4 {
            get {
                return this.RateName4Field;
            }
            set {
                this.RateName4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RateNameID {
            get {
                return this.RateNameIDField;
            }
            set {
                this.RateNameIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RateNameID2 {
            get {
                return this.RateNameID2Field;
            }
            set {
                this.RateNameID2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RateNameID3 {
            get {
                return this.RateNameID3Field;
            }
            set {
                this.RateNameID3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int RateNameID4 {
            get {
                return this.RateNameID4Field;
            }
            set {
                this.RateNameID4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<VenueChannelRatesStruct>  Rates {
            get {
                return this.RatesField;
            }
            set {
                this.RatesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SaveComms {
            get {
                return this.SaveCommsField;
            }
            set {
                this.SaveCommsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SpecialsApply {
            get {
                return this.SpecialsApplyField;
            }
            set {
                this.SpecialsApplyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SpecialsApply2 {
            get {
                return this.SpecialsApply2Field;
            }
            set {
                this.SpecialsApply2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SpecialsApply3 {
            get {
                return this.SpecialsApply3Field;
            }
            set {
                this.SpecialsApply3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SpecialsApply4 {
            get {
                return this.SpecialsApply4Field;
            }
            set {
                this.SpecialsApply4Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int VenueID {
            get {
                return this.VenueIDField;
            }
            set {
                this.VenueIDField = value;
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="GarletorVenueChannel.VenueChannelRatesStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public struct VenueChannelRatesStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            private int ChannelIDField;
            
            private string RateCodeField;
            
            private string RateNameField;
            
            private int RateNameIDField;
            
            private int VenueIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int ChannelID {
                get {
                    return this.ChannelIDField;
                }
                set {
                    this.ChannelIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string RateCode {
                get {
                    return this.RateCodeField;
                }
                set {
                    this.RateCodeField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public string RateName {
                get {
                    return this.RateNameField;
                }
                set {
                    this.RateNameField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int RateNameID {
                get {
                    return this.RateNameIDField;
                }
                set {
                    this.RateNameIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            public int VenueID {
                get {
                    return this.VenueIDField;
                }
                set {
                    this.VenueIDField = value;
                }
            }
        }
    }
}
