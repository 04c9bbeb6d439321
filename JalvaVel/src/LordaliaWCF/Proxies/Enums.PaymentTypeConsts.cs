namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.PaymentTypeConsts", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum PaymentTypeConsts : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Cash = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CreditCard = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PayOut = 20,
        }
    }
}
