namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReservationBreakdownType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReservationBreakdownType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Provisional = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Confirmed = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InHouse = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CheckedOut = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ActiveOut = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Blocked = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Arrivals = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            StayOvers = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Departures = 8,
        }
    }
}
