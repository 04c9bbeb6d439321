namespace JalvaVel.LordaliaWCF {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlUser", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial class SdlUser : System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double CommDeductCCPercField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CommInclConfExtrasField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CommInclResExtrasField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double CommPercOnConfSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double CommPercOnAccomSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool CommCalculateExclTaxesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double CommPercOnPosSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool FloatControlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> RecentCMSFoliosField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> RecentFoliosField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DoSaveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LoginNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LoginPasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Enums.ShAppTypes AuthAppsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal FloatAmountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LastnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool RateNotifiedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FirstnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UserIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsSuperUserField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsSuperUser {
            get {
                return this.IsSuperUserField;
            }
            set {
                this.IsSuperUserField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UserID {
            get {
                return this.UserIDField;
            }
            set {
                this.UserIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Firstname {
            get {
                return this.FirstnameField;
            }
            set {
                this.FirstnameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RateNotified {
            get {
                return this.RateNotifiedField;
            }
            set {
                this.RateNotifiedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Lastname {
            get {
                return this.LastnameField;
            }
            set {
                this.LastnameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal FloatAmount {
            get {
                return this.FloatAmountField;
            }
            set {
                this.FloatAmountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsActive {
            get {
                return this.IsActiveField;
            }
            set {
                this.IsActiveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Enums.ShAppTypes AuthApps {
            get {
                return this.AuthAppsField;
            }
            set {
                this.AuthAppsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LoginPassword {
            get {
                return this.LoginPasswordField;
            }
            set {
                this.LoginPasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LoginName {
            get {
                return this.LoginNameField;
            }
            set {
                this.LoginNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool DoSave {
            get {
                return this.DoSaveField;
            }
            set {
                this.DoSaveField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<string> RecentFolios {
            get {
                return this.RecentFoliosField;
            }
            set {
                this.RecentFoliosField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<string> RecentCMSFolios {
            get {
                return this.RecentCMSFoliosField;
            }
            set {
                this.RecentCMSFoliosField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool FloatControl {
            get {
                return this.FloatControlField;
            }
            set {
                this.FloatControlField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CommPercOnPosSales {
            get {
                return this.CommPercOnPosSalesField;
            }
            set {
                this.CommPercOnPosSalesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CommCalculateExclTaxes {
            get {
                return this.CommCalculateExclTaxesField;
            }
            set {
                this.CommCalculateExclTaxesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CommPercOnAccomSales {
            get {
                return this.CommPercOnAccomSalesField;
            }
            set {
                this.CommPercOnAccomSalesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CommPercOnConfSales {
            get {
                return this.CommPercOnConfSalesField;
            }
            set {
                this.CommPercOnConfSalesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CommInclResExtras {
            get {
                return this.CommInclResExtrasField;
            }
            set {
                this.CommInclResExtrasField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool CommInclConfExtras {
            get {
                return this.CommInclConfExtrasField;
            }
            set {
                this.CommInclConfExtrasField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double CommDeductCCPerc {
            get {
                return this.CommDeductCCPercField;
            }
            set {
                this.CommDeductCCPercField = value;
            }
        }
    }
}
