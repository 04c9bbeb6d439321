namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ProductTypeTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ProductTypeTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IsAccommodation = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NonAccommodation = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IsConference = 2,
        }
    }
}
