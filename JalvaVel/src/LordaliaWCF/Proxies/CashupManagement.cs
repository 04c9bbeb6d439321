/*
 * Three data-contract structs carry cash-up data between client and service: option settings,
 * per-date employee lists and per-cash-up totals. DataContractSerializer matches each struct by
 * its contract Name, whose dotted form names a nested server type, while the C# name is flattened.
 * No member sets Order, so members are written alphabetically, and none sets IsRequired, so a
 * member missing from a message keeps its default. None implements IExtensibleDataObject, so
 * unknown members are dropped on a round trip.
 */
namespace JalvaVel.LordaliaWCF {
    
    // The server's BelraBex.CashupManagement structs that the cash-up management window sends and reads.
    [System.Runtime.Serialization.DataContractAttribute(Name="CashupManagement.CashUpManagementData", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial struct CashupManagementCashUpManagementData {
        /// <summary>
        /// Each DataMember takes its wire name from the property name, so renaming a property
        /// changes the contract and the sender's value no longer binds to it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string UserDesc { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public int UserID { get; set; }
        /// <summary>
        /// When absent or unset, FromDate and ToDate hold DateTime's default value, and nothing
        /// here checks that FromDate comes before ToDate.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public System.DateTime FromDate { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public System.DateTime ToDate { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool ShowAllChecked { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool AccomChecked { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool ConfChecked { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool POSChecked { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool ShowAllEnabled { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool AccomEnabled { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool ConfEnabled { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public bool POSEnabled { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="CashupManagement.CashupManagementUsers", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial struct CashupManagementCashupManagementUsers {
        [System.Runtime.Serialization.DataMemberAttribute()] public string Date { get; set; }
        /// <summary>
        /// Employees is a reference inside a value type, so copying the struct copies only the
        /// reference and both copies share one list; it is null until set.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public System.Collections.Generic.List<int> Employees { get; set; }
        /// <summary>
        /// EmployeeCount is text sent alongside Employees, and nothing here derives it from the
        /// list's count or keeps the two in step.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string EmployeeCount { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="CashupManagement.ManagementUsersData", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
    public partial struct CashupManagementManagementUsersData {
        [System.Runtime.Serialization.DataMemberAttribute()] public string User { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public int CashupNumberID { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string CashupDate { get; set; }
        /// <summary>
        /// Sales through Over are all strings, so any arithmetic needs parsing first, and their
        /// format is whatever the sender wrote.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string Sales { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Posting { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Expenses { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Revenue { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Cash { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string CreditCard { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Transfer { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string OtherTotalPayment { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Payout { get; set; }
        /// <summary>
        /// Grautities, EmployeeComissions, floatReceived and cashupTotal must keep this exact
        /// spelling and casing, because the wire name is taken from them verbatim.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()] public string Grautities { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Balance { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string EmployeeComissions { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string floatReceived { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string cashupTotal { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()] public string Over { get; set; }
    }
}
