namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReportFilter", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReportFilter : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Favourite = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Reservations = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Housekeeping = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Debtors = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Deposits = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Company = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MonthEnd = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CMS = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SuguA = 9,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POS = 10,
        }
    }
}
