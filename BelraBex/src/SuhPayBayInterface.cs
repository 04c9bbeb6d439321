using System;
using System.Net;
using System.Net.Sockets;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Link to a PayBay card terminal. Created with a device and port, it listens on that port and
    /// registers the terminal's connection in SdlCache.SocketConnections; created with that
    /// connection, it runs a sale through the PayBay interface (PayBayInterface.StartTransaction).
    /// </summary>
    public class SuhPayBayInterface
    {
        public Socket Handler { get; private set; }

        public SuhPayBayInterface(Socket pHandler)
        {
            Handler = pHandler;
        }

        /// <summary>
        /// Starts listening for the terminal of pDeviceID on pPort. Once the terminal connects, the
        /// connection and its listener are registered in the cache; failures are logged.
        /// </summary>
        public SuhPayBayInterface(int pDeviceID, int pPort)
        {
            try
            {
                TcpListener listener = new TcpListener(IPAddress.Any, pPort);
                listener.Start();
                listener.BeginAcceptSocket(result =>
                {
                    try
                    {
                        Handler = listener.EndAcceptSocket(result);
                        SdlCache.UpdateSocketConection(new Structs.PayDeviceSocketStruct() { DeviceID = pDeviceID, Port = pPort, Listener = listener, Handler = Handler });
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteLog(ex, Utils.LogType.PayBayLog);
                    }
                }, null);
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.PayBayLog);
            }
        }

        /// <summary>
        /// Runs the transaction for pTran's amount on its payment device. True when the terminal
        /// approved it: pReference then holds the terminal's transaction key, pAmount the amount
        /// and pGratuity the tip (none from this interface).
        /// </summary>
        public bool startTransaction(Enums.PayBayTransactionType pTransactionType, SdhTransaction pTran, out string pReference, out decimal pAmount, out decimal pGratuity)
        {
            pAmount = pTran.Amount;
            pGratuity = decimal.Zero;
            pReference = PayBayInterface.StartTransaction(pTran.PaymentDeviceID, pTransactionType, pTran.Amount, pTran.Originator_UserID);
            return !string.IsNullOrEmpty(pReference);
        }
    }
}
