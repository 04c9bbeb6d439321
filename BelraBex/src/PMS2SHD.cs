/*
 * Wraps three operations of the support desk SOAP service as synchronous calls through
 * SoapHttpClientProtocol.Invoke, each casting the first element of the reply array to the declared
 * result type. GetLatestBackupDataFromLordalia rebuilds an object graph from the raw byte reply
 * with a BinaryFormatter, while GetePayID passes the venue ID straight through.
 */
using System.Configuration;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace BelraBex.SHD
{
    /// <summary>
    /// SOAP client of the support desk's web service (SHD). Its address is the setting
    /// BelraBex.SHDServiceUrl. The static helpers open a client per call.
    /// </summary>
    [WebServiceBinding(Name = "PMS2SHDSoap", Namespace = PMS2SHD.ServiceNamespace)]
    public class PMS2SHD : SoapHttpClientProtocol
    {
        /// <summary>
        /// The SOAP action of each operation is built by appending the operation name to this
        /// namespace, so a change here renames every action the client sends.
        /// </summary>
        public const string ServiceNamespace = "http://tempuri.org/";

        public PMS2SHD()
        {
            // Invoke posts to Url, so the setting has to hold the service address before any call
            // is made.
            Url = ConfigurationManager.AppSettings["BelraBex.SHDServiceUrl"];
        }

        /// <summary>
        /// The newest backup the support desk holds for the venue (a LanteLio.Client.ClientBackupDetails),
        /// or null when it holds none.
        /// </summary>
        public static object GetLatestBackupDataFromLordalia(int pVenueID)
        {
            byte[] lData = new PMS2SHD().GetLatestBackupData(pVenueID);
            // An absent reply and a zero-length reply both mean no backup; returning before
            // Deserialize matters because reading an empty stream would throw.
            if (lData == null || lData.Length == 0)
                return null;
            // The formatter resolves each serialized type name through the binder, and the using
            // block disposes the stream once the graph has been read.
            using (MemoryStream lStream = new MemoryStream(lData))
                return new BinaryFormatter { Binder = new LANREVO.ServiceDataBinder() }.Deserialize(lStream);
        }

        public static string GetePayID(int pVenueID)
        {
            return new PMS2SHD().GetVenueePayID(pVenueID);
        }

        [SoapDocumentMethod(ServiceNamespace + "GetLatestBackupData", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public byte[] GetLatestBackupData(int pVenueID)
        {
            // In the wrapped reply the return value comes first, and it is the only element
            // because there are no out parameters.
            return (byte[])Invoke("GetLatestBackupData", new object[] { pVenueID })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "GetVenueePayID", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetVenueePayID(int pVenueID)
        {
            return (string)Invoke("GetVenueePayID", new object[] { pVenueID })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "SaveSMS", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool SaveSMS(int pVenueID, string pMessage, int pUserID, string pName, string pNumber)
        {
            return (bool)Invoke("SaveSMS", new object[] { pVenueID, pMessage, pUserID, pName, pNumber })[0];
        }
    }
}
