/*
 * Client methods for the central reservation SOAP service, built on SoapHttpClientProtocol. Each
 * method packs its arguments into an object array in parameter order and calls the inherited
 * Invoke under its own name. It then unpacks the reply array: element 0 is the return value, and
 * each ref parameter follows in declaration order. Every method carries the AuthenticationHeader
 * held in AuthenticationHeaderValue, so that field has to be filled before a call. Binary payloads
 * go out and come back as byte arrays and are never interpreted here.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace JalvaVel.PMS2WEB
{
    /// <summary>
    /// SOAP client of the central reservation web service (PMS2WEB). SdlCache sets Url to the
    /// venue's CRSAddress and fills AuthenticationHeaderValue; every call is sent with that header.
    /// Partial: each group of callers adds the operations it calls.
    /// </summary>
    [WebServiceBinding(Name = "PMS2WEBSoap", Namespace = PMS2WEB.ServiceNamespace)]
    public partial class PMS2WEB : SoapHttpClientProtocol
    {
        public const string ServiceNamespace = "http://tempuri.org/";

        /// <summary>
        /// Named by the SoapHeader attribute on each method and read whenever a request is
        /// serialized, so a change takes effect on the next call.
        /// </summary>
        public AuthenticationHeader AuthenticationHeaderValue;

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteVenueRates", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteVenueRates(int pVenueID)
        {
            // Invoke returns the reply as an object array; element 0 holds the return value. The
            // cast throws InvalidCastException if that element is not a boxed bool.
            object[] results = Invoke("DeleteVenueRates", new object[] { pVenueID });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UpdateChannelVenueRateInfoNew", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UpdateChannelVenueRateInfoNew(int pChannelID, int pVenueID, string pVenueName, string pRateName, int pRateID, string pCompRateName, string pDefaultCompRateName, int pDefaultCompRateID, string pRateDescription, bool pRateIsPackage, string pCurrencySymbol)
        {
            // Invoke matches the array to the method's parameters by position, so the array order
            // must follow the signature exactly.
            object[] results = Invoke("UpdateChannelVenueRateInfoNew", new object[] { pChannelID, pVenueID, pVenueName, pRateName, pRateID, pCompRateName, pDefaultCompRateName, pDefaultCompRateID, pRateDescription, pRateIsPackage, pCurrencySymbol });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "ProductTypeExists", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ProductTypeExists(int pChannelID, int pVenueID, string pProductTypeName, int pProductTypeID, ref int pWebProductTypeID)
        {
            // The caller's current pWebProductTypeID is sent, and the reply's value at index 1
            // replaces it. For example, sending 0 and receiving 57 leaves the caller's variable at
            // 57.
            object[] results = Invoke("ProductTypeExists", new object[] { pChannelID, pVenueID, pProductTypeName, pProductTypeID, pWebProductTypeID });
            pWebProductTypeID = (int)results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UpdateChannelVenueRateInfoOwnWebsite", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UpdateChannelVenueRateInfoOwnWebsite(byte[] pData, int pChannelID, int pVenueID, string pRateDescription, string pRateDescription2, string pRateDescription3, string pRateDescription4, bool pRateIsPackage, bool pRateIsPackage2, bool pRateIsPackage3, bool pRateIsPackage4)
        {
            // The four descriptions and four package flags travel as separate parameters beside
            // the byte payload. Nothing here checks that they agree with pData.
            object[] results = Invoke("UpdateChannelVenueRateInfoOwnWebsite", new object[] { pData, pChannelID, pVenueID, pRateDescription, pRateDescription2, pRateDescription3, pRateDescription4, pRateIsPackage, pRateIsPackage2, pRateIsPackage3, pRateIsPackage4 });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadProductTypeInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadProductTypeInfo(byte[] pData, ref int pProductTypeID)
        {
            // Works the same way as ProductTypeExists: pProductTypeID goes out with its current
            // value and is overwritten from index 1 of the reply.
            object[] results = Invoke("UploadProductTypeInfo", new object[] { pData, pProductTypeID });
            pProductTypeID = (int)results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadProductInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadProductInfo(byte[] pData, ref int pProductID)
        {
            // pProductID is exchanged in the same way, from index 1 of the reply.
            object[] results = Invoke("UploadProductInfo", new object[] { pData, pProductID });
            pProductID = (int)results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueChannelRateRules", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueChannelRateRules(int pVenueID, int pChannelID, int pPublicRateID, int pCompanyRateID, ref byte[] pData)
        {
            // The caller's pData is sent as it is, then replaced by the service's bytes at index
            // 1.
            object[] results = Invoke("GetVenueChannelRateRules", new object[] { pVenueID, pChannelID, pPublicRateID, pCompanyRateID, pData });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DeleteRateRules", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DeleteRateRules(byte[] pData, bool pIsOwnWebsite)
        {
            // pIsOwnWebsite travels beside the payload; how the service uses it is not decided
            // here.
            object[] results = Invoke("DeleteRateRules", new object[] { pData, pIsOwnWebsite });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadRateRules", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadRateRules(byte[] pData)
        {
            // One payload in and a single bool back, with no ref values.
            object[] results = Invoke("UploadRateRules", new object[] { pData });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "UploadReservationInfo", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UploadReservationInfo(byte[] pData, ref int pLastID)
        {
            // pLastID is both sent and returned, and the reply's value at index 1 overwrites it.
            object[] results = Invoke("UploadReservationInfo", new object[] { pData, pLastID });
            pLastID = (int)results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetVenueNamesFromSHD", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool GetVenueNamesFromSHD(int[] pVenueIDs, ref string[] pVenueNames)
        {
            // pVenueNames is replaced by the array at index 1. Nothing checks that its length or
            // order matches pVenueIDs.
            object[] results = Invoke("GetVenueNamesFromSHD", new object[] { pVenueIDs, pVenueNames });
            pVenueNames = (string[])results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "GetRateNameID", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetRateNameID(int pChannelID, int pVenueID, bool pIsPublic)
        {
            // The only PMS2WEB operation whose return value is cast to int rather than bool.
            object[] results = Invoke("GetRateNameID", new object[] { pChannelID, pVenueID, pIsPublic });
            return (int)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadInfoToPMS", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadInfoToPMS(int pVenueID, ref byte[] pData, ref System.DateTime pFinishTime)
        {
            // Two ref values come back in parameter order: pData at index 1 and pFinishTime at
            // index 2. Both overwrite what the caller sent.
            object[] results = Invoke("DownloadInfoToPMS", new object[] { pVenueID, pData, pFinishTime });
            pData = (byte[])results[1];
            pFinishTime = (System.DateTime)results[2];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "SetWebUpdated2", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SetWebUpdated2(int pRowReservationID, int pReservationID, int pGroupReservationFolio, int pVenueID, System.DateTime pFinishTime)
        {
            // All five values go out only, so the reply carries just the bool at index 0.
            object[] results = Invoke("SetWebUpdated2", new object[] { pRowReservationID, pReservationID, pGroupReservationFolio, pVenueID, pFinishTime });
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadVenueChannels", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadVenueChannels(int pVenueID, ref byte[] pData)
        {
            // Follows the same in-and-out byte pattern as GetVenueChannelRateRules, keyed by venue
            // ID alone.
            object[] results = Invoke("DownloadVenueChannels", new object[] { pVenueID, pData });
            pData = (byte[])results[1];
            return (bool)results[0];
        }

        [SoapHeader("AuthenticationHeaderValue")]
        [SoapDocumentMethod(ServiceNamespace + "DownloadVenueProducts", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool DownloadVenueProducts(int pVenueID, ref byte[] pData)
        {
            // Exchanges pData the same way as DownloadVenueChannels, but for the venue's products.
            object[] results = Invoke("DownloadVenueProducts", new object[] { pVenueID, pData });
            pData = (byte[])results[1];
            return (bool)results[0];
        }
    }

    /// <summary>
    /// Places the header element in the service namespace. IsNullable false means the element is
    /// never written in nil form.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(Namespace = PMS2WEB.ServiceNamespace, IsNullable = false)]
    public class AuthenticationHeader : SoapHeader
    {
        /// <summary>
        /// Public fields, so the XML serializer writes them as child elements named UserID and
        /// Password inside the header.
        /// </summary>
        public int UserID;
        public string Password;
    }
}
