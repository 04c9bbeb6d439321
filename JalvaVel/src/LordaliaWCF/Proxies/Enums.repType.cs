namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.repType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum repType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Newly = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Noshow = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CancelledTrans = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Active = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IncomeAnalysis = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CancelledReport = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CancTransDet = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PaymentPerBookings = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PaxList = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            QuoteEmail = 9,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PaxListGroupStayovers = 10,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            AvailbyProdType = 11,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ReservByProdType = 12,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ResPerProd = 13,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MealPlan = 14,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CateringForecast = 15,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Quotes = 16,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            QuotersContact = 17,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RoomTypesHistory = 18,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ThreeMthForecast = 19,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GuestComments = 20,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            BookingsAndCancellations = 21,
        }
    }
}
