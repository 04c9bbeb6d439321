namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.RoundOption", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum RoundOption : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Whole = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Tenth = 10,
        }
    }
}
