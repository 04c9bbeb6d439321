namespace JalvaVel.LordaliaWCF {
    
    /// <summary>
    /// The client's name for SdlCashDenominations.CashDenominationType, which the service sends as
    /// the number of BelraBex's Enums.CashDenominationType (1 note, 2 coin).
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="SdlCashDemoninationType", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public enum SdlCashDemoninationType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="1")]
        Note = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="2")]
        Coin = 2,
    }
}
