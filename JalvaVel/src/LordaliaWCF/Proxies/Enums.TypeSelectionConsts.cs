namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.TypeSelectionConsts", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum TypeSelectionConsts : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Product,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ProductType,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PaymentType,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ExpenseType,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Levy,
            
            // The names the report forms use for the same codes (not sent on the wire).
            Products = Product,
            Payments = PaymentType,
            Expenses = ExpenseType,
            Levies = Levy,
        }
    }
}
