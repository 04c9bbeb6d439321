using System;
using System.Configuration;
using System.Windows.Forms;
using JalvaVel;
using SlRemoting;

namespace ShWs2Srv
{
    /// <summary>
    /// The workstation's link to the server's "ConnectionService" (SlRemoting.cSrvEvents, by
    /// remoting at the address of the setting ShWs2Srv.ConnectionService): it tells the server of
    /// this workstation, polls it on a timer at the interval the server gives and hands each poll
    /// on. A connect or poll that fails ends the link and is handed on as a connect error.
    /// Polling is stopped while the workstation itself tells the server of a change, and started
    /// again after.
    /// </summary>
    public class cWsConnection
    {
        public delegate void delPolled(kPollingInfo pollInfo);
        public delegate void delConnectError();

        public static string ServiceUrl = ConfigurationManager.AppSettings["ShWs2Srv.ConnectionService"];
        private static bool mPolling = true;

        private readonly Timer mPollTimer = new Timer();
        private readonly delPolled mOnPolled;
        private readonly delConnectError mOnConnectError;
        private kWorkstationInfo mWsInfo = new kWorkstationInfo();

        internal cSrvEvents mSrvEvents;

        public cWsConnection(delPolled pOnPolled, delConnectError pOnConnectError)
        {
            mOnPolled = pOnPolled;
            mOnConnectError = pOnConnectError;
            mWsInfo.mID = Guid.NewGuid();
            mWsInfo.mAppType = SdlDB.CurrentApp;
            kServerInfo lSrvInfo = new kServerInfo();
            bool lStarted = false;
            try
            {
                mSrvEvents = (cSrvEvents)Activator.GetObject(typeof(cSrvEvents), ServiceUrl);
                lStarted = mSrvEvents.ConnectionStart(mWsInfo, out lSrvInfo);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
            }
            if (!lStarted)
            {
                mSrvEvents = null;
                mOnConnectError();
                return;
            }
            mPollTimer.Interval = lSrvInfo.mPollInterval;
            mPollTimer.Tick += new EventHandler(mPollTimer_Tick);
            mPollTimer.Start();
        }

        public static void startPoll()
        {
            mPolling = true;
        }

        public static void stopPoll()
        {
            mPolling = false;
        }

        private void mPollTimer_Tick(object sender, EventArgs e)
        {
            if (!mPolling || mSrvEvents == null)
                return;
            kPollingInfo lPollInfo;
            try
            {
                lPollInfo = mSrvEvents.ConnectionPoll(mWsInfo.mID);
            }
            catch (Exception ex)
            {
                SdlDB.WriteLog(ex, SdlDB.LogType.ERROR);
                mPollTimer.Stop();
                mSrvEvents = null;
                mOnConnectError();
                return;
            }
            mOnPolled(lPollInfo);
        }

        /// <summary>Stops polling and tells the server that this workstation has gone.</summary>
        public void disconnect()
        {
            mPollTimer.Stop();
            if (mSrvEvents == null)
                return;
            try
            {
                mSrvEvents.ConnectionStop(mWsInfo.mID);
            }
            catch (Exception e)
            {
                SdlDB.WriteLog(e, SdlDB.LogType.ERROR);
            }
            mSrvEvents = null;
        }
    }

    /// <summary>The reservations side of the server's "ConnectionService", over a workstation's link.</summary>
    public class cReservations
    {
        private readonly cWsConnection mConnection;

        public cReservations(cWsConnection pConnection)
        {
            mConnection = pConnection;
        }

        /// <summary>Tells the server that the calendars of all workstations must be drawn again.</summary>
        public void calendarRedraw(bool pBookingsChanged, bool pProductsChanged)
        {
            if (mConnection.mSrvEvents != null)
                mConnection.mSrvEvents.ReservationsCalendarRedraw(pProductsChanged, pBookingsChanged);
        }
    }
}
