namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReportName", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReportName : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MonthEndBalance = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DebtorsMonthlyMovement = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IncomeReport = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CashFlowDetail = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CashFlowSummary = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            FullSummary = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            AccountSummary = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GroupSummary = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GroupAccountSummary = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TrialBalance = 9,
        }
    }
}
