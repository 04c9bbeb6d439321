namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.BookingComReportType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum BookingComReportType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CCInvalid = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            StayChanged = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NoShow = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CancelDueToInvalidCC = 4,
        }
    }
}
