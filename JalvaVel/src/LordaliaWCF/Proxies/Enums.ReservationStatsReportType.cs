namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ReservationStatsReportType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ReservationStatsReportType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ReservationsByCompanyBookedBy = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ReservationsPerNationality = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IncomeProjectionsForProvisionalAndConfirmedBookings = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IncomeNationalityYearly = 3,
        }
    }
}
