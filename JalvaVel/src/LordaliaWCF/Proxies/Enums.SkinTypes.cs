namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.SkinTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum SkinTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Skin1 = 1,
            
            // The venue setup's names (WelroVex SuhVenueForm) for the one skin the server
            // knows; not members of the data contract.
            Default = Skin1,
            
            DevX = Skin1,
        }
    }
}
