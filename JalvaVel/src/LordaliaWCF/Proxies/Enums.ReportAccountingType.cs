namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReportAccountingType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReportAccountingType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MonthEnd = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DayEnd = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CloseAndPost = 3,
            
            // The names the deposits summary uses for the same closes (not sent on the wire):
            // month end (time period), day end (sales recon) and close and post (accounting export).
            TimePeriod = MonthEnd,
            Sales = DayEnd,
            Pastel = CloseAndPost,
        }
    }
}
