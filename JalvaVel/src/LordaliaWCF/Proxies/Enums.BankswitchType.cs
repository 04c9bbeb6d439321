namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.BankswitchType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum BankswitchType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Unknown = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            VCS = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PayNow = 3,
        }
    }
}
