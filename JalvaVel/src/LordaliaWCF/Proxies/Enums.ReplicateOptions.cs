namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReplicateOptions", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReplicateOptions : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SetupAdmin = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            FrontDesk = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Reservations = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            StockControl = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Accounting = 16,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DayEnd = 32,
            
            // The venue setup's names (WelroVex SuhVenueForm); not members of the data contract.
            Admin = SetupAdmin,
            
            Stock = StockControl,
        }
    }
}
