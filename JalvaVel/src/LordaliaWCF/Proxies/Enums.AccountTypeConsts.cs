namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        // SdlAccountTypes.AccountTypeID codes, as BelraBex's Enums.AccountTypeConsts gives them
        // (the members the client reads).
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.AccountTypeConsts", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum AccountTypeConsts : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Patron = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TravelAgent = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Company = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Staff = 7,
        }
        
        // SdlReservationTypes.ReservationTypeID codes, as BelraBex's Enums.ReservationTypes gives
        // them (the members the client reads).
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReservationTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReservationTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Complimentary = 1,
        }
    }
}
