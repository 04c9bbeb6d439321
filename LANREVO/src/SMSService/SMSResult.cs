namespace LANREVO.SMSService
{
    using System.Xml.Serialization;

    /// <summary>The gateway's answer to SendSMS: one result per recipient.</summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class SMSResult
    {
        public SMSMessageResult[] ResultList { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class SMSMessageResult
    {
        public bool OK { get; set; }
    }
}
