/*
 * Calls the card processor's SOAP query service for one transaction. The constructor takes the
 * endpoint from the program's appSettings. GetTransactionByTIDAndReference sends four strings and
 * casts the single result. TransactionViewResponse carries the three response strings, and its
 * ToString joins them for logs.
 */
namespace LANREVO.VCSQueryService
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// Client of the card processor's transaction query service (outside service). Its address is
    /// the setting LANREVO.VCSQueryServiceUrl.
    /// </summary>
    [WebServiceBinding(Name = "VCSQueryWCF", Namespace = "http://tempuri.org/")]
    public partial class VCSQueryWCF : SoapHttpClientProtocol
    {
        public VCSQueryWCF()
        {
            // AppSettings gives null for a missing key, so there is no endpoint until Url is set
            // in code.
            this.Url = System.Configuration.ConfigurationManager.AppSettings["LANREVO.VCSQueryServiceUrl"];
        }

        [SoapDocumentMethod("http://tempuri.org/GetTransactionByTIDAndReference", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public TransactionViewResponse GetTransactionByTIDAndReference(string userName, string password, string terminalID, string reference)
        {
            // The arguments follow the method's parameter order, and Invoke's first result is the
            // operation's return value.
            object[] results = this.Invoke("GetTransactionByTIDAndReference", new object[] { userName, password, terminalID, reference });
            return (TransactionViewResponse)results[0];
        }
    }

    /// <summary>The processor's view of one card transaction.</summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public partial class TransactionViewResponse
    {
        public string VCSResponseCode { get; set; }
        public string VCSResponseMessage { get; set; }
        public string BankResponse { get; set; }

        public override string ToString()
        {
            // The fields are joined as name=value pairs separated by "; ", and a null value shows
            // as empty.
            return "VCSResponseCode=" + VCSResponseCode + "; VCSResponseMessage=" + VCSResponseMessage + "; BankResponse=" + BankResponse;
        }
    }
}
