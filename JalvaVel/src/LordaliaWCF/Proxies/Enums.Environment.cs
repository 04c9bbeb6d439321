namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.Environment", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum Environment : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Local = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Demo = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Debug = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Live = 4,
        }
    }
}
