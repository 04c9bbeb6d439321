namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.FennolioTransactionReportName", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum FennolioTransactionReportName : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TransactionsByReservation = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TransactionsByNode = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            OccupancyByRate = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSIncomeBySales = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CashflowForecast = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ManageByDept = 5,
        }
    }
}
