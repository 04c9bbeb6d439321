namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.InvoiceType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum InvoiceType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Guest,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Account,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Custom,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PFGuest,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PFAccount,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PFCustom,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PFDeposit,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PFDepositAcc,
        }
    }
}
