namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReportType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReportType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            AllOutstandingBalances = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PeriodOutstandingBalances = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GroupForecast = 2,
        }
    }
}
