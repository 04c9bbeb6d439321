namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.AutomateTransConsts", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum AutomateTransConsts : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            None = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Always = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DayEnd = 2,
            
            // The venue setup's names (WelroVex SuhVenueForm); not members of the data contract.
            Disabled = None,
            
            Enabled = Always,
            
            EnableOnDayEnd = DayEnd,
            
            NoAutoTrans = None,
            
            AlwaysAutoTrans = Always,
            
            AutoTransDayEnd = DayEnd,
        }
    }
}
