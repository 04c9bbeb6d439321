namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ActivityCategory", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ActivityCategory : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Reservation = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            System = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Transaction = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Contact = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Invoice = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POS = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Conference = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Stock = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Rates = 9,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Account = 10,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Reviews = 11,
            
            // The cash-up's categories (SharedUtils SuhCashUp); their numbers follow the
            // known ones.
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CASHUP = 12,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CASHUP_POSTINGS = 13,
            
            // The name the CRS sync gives its administrative entries (not sent on the wire).
            Admin = System,
            
            // The rate dialogs' name for System; not a member of the data contract.
            AC_SYSTEM_USER = System,
            
            // The setup forms' names (WelroVex); not members of the data contract.
            Custom = System,
            
            UserOptions = System,
            
            GoodsReceive = Stock,
            
            // The venue setup's name (WelroVex SuhVenueForm); not a member of the data contract.
            UnlockScreen = System,
            
            // The internet form's name (WelroVex SuhInternetForm); not a member of the data contract.
            Maintenance = System,
        }
    }
}
