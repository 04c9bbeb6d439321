namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.MeasurementTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum MeasurementTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Unit = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Volume = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Weight = 2,
        }
    }
}
