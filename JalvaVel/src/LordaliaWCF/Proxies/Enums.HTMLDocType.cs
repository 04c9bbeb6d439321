namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.HTMLDocType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum HTMLDocType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ProFormaInvoice,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TaxInvoice,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DepositInvoice,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Waitlist,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Quotation,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CasualProFormaInvoice,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CasualTaxInvoice,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            QuickQuote,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            AutomateDepositInvoice,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SelfServiceCheckIn,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Custom,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GuestStatement,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CompanyStatement,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PaymentReceipt,
            
            // The office documents' names (ShMSOffice); not members of the data contract. A cash
            // sale is the casual pro forma (CASH, Bill) or casual tax invoice (TAXINVOICE).
            DEPOSIT = DepositInvoice,
            INVOICE = TaxInvoice,
            TAXINVOICE = CasualTaxInvoice,
            PROFORMA = ProFormaInvoice,
            CASH = CasualProFormaInvoice,
            WAITLIST = Waitlist,
            QUOTATION = Quotation,
            QUOTELIST = QuickQuote,
            Confirmation = DepositInvoice,
            Invoice = TaxInvoice,
            ProForm = ProFormaInvoice,
            Bill = CasualProFormaInvoice,
            WaitList = Waitlist,
            Quote = Quotation,
        }
    }
}
