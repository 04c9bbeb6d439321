namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.DefaultTerminalNo", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum DefaultTerminalNo : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Acc = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Conf,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSAdmin,
        }
    }
}
