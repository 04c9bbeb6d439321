namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.LevyAmountTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum LevyAmountTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Percentage = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            perUnit = 2,
        }
    }
}
