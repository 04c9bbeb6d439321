namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.TransactionTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum TransactionTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Income,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Expense,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            OpenBalance,
            
            // The server program's transaction of no type yet (the server's Unknown).
            [System.Runtime.Serialization.EnumMemberAttribute(Value="Unknown")]
            NONE,
            
            // The name the client gives a normal (income) transaction (not sent on the wire).
            Account = Income,
        }
    }
}
