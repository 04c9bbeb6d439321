namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.StatusChangeAllowed", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum StatusChangeAllowed : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CheckOut = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ActiveOut = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Allowed = 3,
        }
    }
}
