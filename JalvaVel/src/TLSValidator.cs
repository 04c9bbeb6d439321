/*
 * Sets process-wide ServicePointManager options for later HTTP requests: certificates pass only
 * with no SSL policy errors, TLS 1.2 is selected, and Expect100Continue is on.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace JalvaVel
{
    public static class TLSValidator
    {
        private static bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Any chain or name error rejects the connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public static void OverrideValidation()
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnValidateCertificate);

            ServicePointManager.SecurityProtocol                    = SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue                   = true;
        }
    }
}
