/*
 * Sends an SMS through a SOAP web service, synchronously. The constructor takes the endpoint from
 * configuration, SendSMS passes one SMSMessage to Invoke, and the response is unwrapped into an
 * SMSResult.
 */
namespace LANREVO.SMSService
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Client of the SMS gateway's web service (outside service). Its address is the setting
    /// LANREVO.SMSServiceUrl.
    /// </summary>
    [WebServiceBinding(Name = "NuxSMSWebServiceSoap", Namespace = "http://tempuri.org/")]
    public partial class NuxSMSWebService : SoapHttpClientProtocol
    {
        public NuxSMSWebService()
        {
            // AppSettings returns null for a missing key, which leaves Url unset, so the setting
            // must be present before SendSMS is called.
            this.Url = System.Configuration.ConfigurationManager.AppSettings["LANREVO.SMSServiceUrl"];
        }

        /// <summary>
        /// The action name and namespaces must match the service's description exactly, since the
        /// request and response elements are matched by them.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/SendSMS", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public SMSResult SendSMS(SMSMessage message)
        {
            object[] results = this.Invoke("SendSMS", new object[] { message });
            // The wrapped response carries a single return value, so element 0 is the whole
            // result.
            return (SMSResult)results[0];
        }
    }

    /// <summary>One SMS to one or more recipients.</summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class SMSMessage
    {
        public string CustomerID { get; set; }
        public string SenderName { get; set; }
        public string SenderEMail { get; set; }
        public string SenderID { get; set; }
        public string SMSCID { get; set; }
        public string Password { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string AppBuild { get; set; }
        public int Type { get; set; }
        public DateTime ToSendDate { get; set; }
        public string DataHeader { get; set; }
        public string DataEncoding { get; set; }
        public string DataClass { get; set; }
        public int TTL { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Every recipient in this array gets the same Data text.
        /// </summary>
        public SMSRecipient[] Recipient { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class SMSRecipient
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public int Seq_No { get; set; }
    }
}
