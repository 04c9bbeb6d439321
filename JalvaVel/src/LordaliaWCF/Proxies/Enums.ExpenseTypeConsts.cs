namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ExpenseTypeConsts", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ExpenseTypeConsts : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Purchases = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Commissions = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Promotions = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Staff = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Discount = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CommissionsPaid = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Refund = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DepositRefund = 9,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RefundCash = 10,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RefundCreditCard = 11,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RefundBankTransfer = 12,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RetainedCredit = 13,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            WriteOff = 14,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GratuityPaidCash = 17,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GratuityPaidCreditCard = 18,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GratuityPaidBankTransfer = 19,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DepositBalanceDue = 21,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            StaffSale = 22,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Consumable = 23,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CreditNoteSales = 24,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            StockTakeVariance = 25,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GratuityDebit = 26,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmployeeCommissionPos = 27,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmployeeCommissionRes = 28,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmployeeCommissionConf = 29,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            BPay = 30,
        }
    }
}
