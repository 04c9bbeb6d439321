/*
 * Declares the SOAP client for the central reservation web service and the header that
 * authenticates each call. Each operation method calls Invoke with the operation name and an
 * argument array. Invoke sends the request as document/literal wrapped XML in the ServiceNamespace
 * namespace to Url and returns the reply's members as an object array, with the return value
 * first. Every method marked SoapHeader("AuthenticationHeaderValue") sends whatever that field
 * holds at call time as its header. The operations read and save venue attractions and fee
 * policies, read Booking.com guest reviews and property scores, and upload a guest review.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace BelraBex.PMS2WEB
{
    /// <summary>
    /// SOAP client of the central reservation web service (PMS2WEB). SdlCache.PMS2WEB sets Url to
    /// the venue's CRSAddress and fills AuthenticationHeaderValue; every call is sent with that
    /// header. Partial: each group of callers adds the operations it calls.
    /// </summary>
    [WebServiceBinding(Name = "PMS2WEBSoap", Namespace = PMS2WEB.ServiceNamespace)]
    public partial class PMS2WEB : SoapHttpClientProtocol
    {
        /// <summary>
        /// Used as the SOAPAction prefix and as the namespace of requests, replies and the header,
        /// so it must equal the namespace the service itself declares.
        /// </summary>
        public const string ServiceNamespace = "http://tempuri.org/";

        /// <summary>
        /// Found by the SOAP runtime through the name string in each SoapHeader attribute, so
        /// renaming this field means changing every attribute that names it.
        /// </summary>
        public AuthenticationHeader AuthenticationHeaderValue;

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueAttractions1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueAttractions1(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            object[] results = Invoke("GetVenueAttractions1", new object[] { pVenueID, pChannelPropertyID });
            // The bool result is at index 0 and the out byte block at index 1.
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueFeePolicies1", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueFeePolicies1(int pVenueID, int pChannelPropertyID, out byte[] pData)
        {
            object[] results = Invoke("GetVenueFeePolicies1", new object[] { pVenueID, pChannelPropertyID });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "SaveVenueFeePolicies", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SaveVenueFeePolicies(byte[] pData)
        {
            // Only the bool comes back; the service sends no message for a save.
            object[] results = Invoke("SaveVenueFeePolicies", new object[] { pData });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetBDCGuestReviews", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetBDCGuestReviews(int pVenueID, out byte[] pData, out string pMessage)
        {
            object[] results = Invoke("GetBDCGuestReviews", new object[] { pVenueID });
            // The out values follow the return value in declared order: data at index 1, message
            // at index 2.
            pData = (byte[])results[1];
            pMessage = (string)results[2];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetBDCPropertyScores", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetBDCPropertyScores(int pVenueID, out byte[] pData, out string pMessage)
        {
            object[] results = Invoke("GetBDCPropertyScores", new object[] { pVenueID });
            pData = (byte[])results[1];
            pMessage = (string)results[2];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadBDCGuestReview", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadBDCGuestReview(byte[] pData, out string pMessage)
        {
            object[] results = Invoke("UploadBDCGuestReview", new object[] { pData });
            // With no out data, the message is the first out value, at index 1.
            pMessage = (string)results[1];
            return (bool)results[0];
        }
    }

    /// <summary>
    /// SOAP header that identifies the venue to the web service.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace = PMS2WEB.ServiceNamespace)]
    [System.Xml.Serialization.XmlRoot(Namespace = PMS2WEB.ServiceNamespace, IsNullable = false)]
    public class AuthenticationHeader : SoapHeader
    {
        /// <summary>
        /// Both fields are serialised as child elements of the header in ServiceNamespace.
        /// </summary>
        public int UserID;
        public string Password;
    }
}
