namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.TransactionViewConsts", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum TransactionViewConsts : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Summary = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Detailed = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Invoice = 2,
            
            // The PDF documents' name for Summary, whose lines are grouped by product; not a member of
            // the data contract.
            GROUPED = Summary,
        }
    }
}
