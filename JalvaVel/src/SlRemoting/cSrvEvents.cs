/*
 * Publishes one shared object through .NET remoting and turns each workstation call into an event
 * raised on that object, so the server program's attached handlers supply every answer. Each
 * method first gives its out parameters a default value, then copies its event's delegate into a
 * local, tests it for null and invokes it. With no handler, a bool method returns false, an array
 * method returns null, ConnectionPoll returns a default kPollingInfo and the void methods do
 * nothing. InitializeLifetimeService returning null keeps the published object from being dropped
 * between calls.
 */
using System;
using System.Collections;

namespace SlRemoting
{
    /// <summary>
    /// The server's "ConnectionService": one object that the server program publishes by remoting
    /// and hands its handlers. Workstations call its methods; each raises the event of its name on
    /// the server, and a method whose event has no handler answers as the server's empty reply.
    /// </summary>
    public class cSrvEvents : MarshalByRefObject
    {
        /// <summary>
        /// Built once when the class is first used; a server that both publishes and subscribes
        /// through this field is working with the same object, which is what lets a remote call
        /// reach the handlers the server attached.
        /// </summary>
        public static readonly cSrvEvents mInstance = new cSrvEvents();

        /// <summary>
        /// Each delegate has the same signature as the method of the same name, so a handler gets
        /// the workstation's arguments unchanged and its out values go straight back to the caller.
        /// </summary>
        public delegate bool delConnectionStart(kWorkstationInfo wsInfo, out kServerInfo srvInfo);
        public delegate bool delConnectionStop(Guid wsID);
        public delegate kPollingInfo delConnectionPoll(Guid wsID);
        public delegate bool delReservationsCalendarRedraw(bool products, bool bookings);
        public delegate bool delReservationsCheckBusyResers(kReservationOpenInfo resInfo, out kReservationOpenInfo busyInfo);
        public delegate void delReservationsDropBusyResers(kReservationOpenInfo resInfo);
        public delegate void delBlockRoomTell(int pProdID, bool pBlock);
        public delegate bool delDatabaseBackup();
        public delegate kRegionsInfo[] delInternetGetRegions(Guid parentRegionGuid, out String errorMessage);
        public delegate Boolean delInternetSaveRegion(Guid regionGuid, out String errorMessage);
        public delegate kGradingInfo[] delInternetGetGradings();
        public delegate Boolean delInternetSaveGrading(Guid gradingGuid, out String errorMessage);
        public delegate kSalesChannelInfo[] delInternetGetSalesChannels(out ArrayList holdSalesChannelsInfo, out String errorMessage);
        public delegate Boolean delInternetUpdateSalesChannels(ArrayList holdSalesChannelsInfo, kSalesChannelInfo[] selectedChannels, out String errorMessage);
        public delegate kFacilityInfo[] delInternetGetFacilities(out ArrayList holdFacilities, out String errorMessage);
        public delegate Boolean delInternetUpdateFacilities(ArrayList holdFacilities, kFacilityInfo[] selectedFacilities, out String errorMessage);

        /// <summary>
        /// If several handlers are attached, a call returns the last handler's value, and out
        /// parameters hold whatever the last handler wrote.
        /// </summary>
        public event delConnectionStart evConnectionStart;
        public event delConnectionStop evConnectionStop;
        public event delConnectionPoll evConnectionPoll;
        public event delReservationsCalendarRedraw evReservationsCalendarRedraw;
        public event delReservationsCheckBusyResers evReservationsCheckBusyResers;
        public event delReservationsDropBusyResers evReservationsDropBusyResers;
        public event delBlockRoomTell evBlockRoomTell;
        public event delDatabaseBackup evDatabaseBackup;
        public event delInternetGetRegions evInternetGetRegions;
        public event delInternetSaveRegion evInternetSaveRegion;
        public event delInternetGetGradings evInternetGetGradings;
        public event delInternetSaveGrading evInternetSaveGrading;
        public event delInternetGetSalesChannels evInternetGetSalesChannels;
        public event delInternetUpdateSalesChannels evInternetUpdateSalesChannels;
        public event delInternetGetFacilities evInternetGetFacilities;
        public event delInternetUpdateFacilities evInternetUpdateFacilities;

        /// <summary>The published object lives as long as the server publishes it.</summary>
        public override object InitializeLifetimeService()
        {
            // A null lease means no expiry; under the default lease the object would be
            // disconnected after a spell without calls, and workstations would lose their
            // connection.
            return null;
        }

        public bool ConnectionStart(kWorkstationInfo wsInfo, out kServerInfo srvInfo)
        {
            // An out parameter must be assigned on every path; with no handler the workstation
            // gets an empty kServerInfo: null name and version, a poll interval of 0 and
            // DateTime.MinValue.
            srvInfo = new kServerInfo();
            // Copying the event into a local first means a handler removed on another thread
            // between the null test and the call cannot turn the call into a
            // NullReferenceException.
            delConnectionStart lHandler = evConnectionStart;
            // The && stops at a null handler and returns false with the empty srvInfo; otherwise
            // the handler's result and its srvInfo are returned.
            return lHandler != null && lHandler(wsInfo, out srvInfo);
        }

        public bool ConnectionStop(Guid wsID)
        {
            delConnectionStop lHandler = evConnectionStop;
            return lHandler != null && lHandler(wsID);
        }

        public kPollingInfo ConnectionPoll(Guid wsID)
        {
            delConnectionPoll lHandler = evConnectionPoll;
            // With no handler the workstation gets all flags false, mPollCount 0 and null strings,
            // so it sees no change and no request to stop.
            return lHandler == null ? new kPollingInfo() : lHandler(wsID);
        }

        public bool ReservationsCalendarRedraw(bool products, bool bookings)
        {
            delReservationsCalendarRedraw lHandler = evReservationsCalendarRedraw;
            return lHandler != null && lHandler(products, bookings);
        }

        public bool ReservationsCheckBusyResers(kReservationOpenInfo resInfo, out kReservationOpenInfo busyInfo)
        {
            // With no handler the answer is false and busyInfo is empty: an all-zero Guid,
            // reservation 0 and a null user name.
            busyInfo = new kReservationOpenInfo();
            delReservationsCheckBusyResers lHandler = evReservationsCheckBusyResers;
            return lHandler != null && lHandler(resInfo, out busyInfo);
        }

        public void ReservationsDropBusyResers(kReservationOpenInfo resInfo)
        {
            delReservationsDropBusyResers lHandler = evReservationsDropBusyResers;
            // The caller gets no sign of whether a handler ran.
            if (lHandler != null) lHandler(resInfo);
        }

        public void BlockRoomTell(int pProdID, bool pBlock)
        {
            delBlockRoomTell lHandler = evBlockRoomTell;
            if (lHandler != null) lHandler(pProdID, pBlock);
        }

        public bool DatabaseBackup()
        {
            delDatabaseBackup lHandler = evDatabaseBackup;
            // False both when no handler is attached and when the handler reports failure.
            return lHandler != null && lHandler();
        }

        public kRegionsInfo[] InternetGetRegions(Guid parentRegionGuid, out String errorMessage)
        {
            // Set before the handler runs, so with no handler the caller receives "" rather than
            // null; a handler can overwrite it.
            errorMessage = "";
            delInternetGetRegions lHandler = evInternetGetRegions;
            // Null rather than an empty array when there is no handler, so callers must test for
            // null before using the result.
            return lHandler == null ? null : lHandler(parentRegionGuid, out errorMessage);
        }

        public Boolean InternetSaveRegion(Guid regionGuid, out String errorMessage)
        {
            errorMessage = "";
            delInternetSaveRegion lHandler = evInternetSaveRegion;
            return lHandler != null && lHandler(regionGuid, out errorMessage);
        }

        public kGradingInfo[] InternetGetGradings()
        {
            delInternetGetGradings lHandler = evInternetGetGradings;
            // The only listing call with no error message out parameter; null is its only sign
            // that no handler is attached.
            return lHandler == null ? null : lHandler();
        }

        public Boolean InternetSaveGrading(Guid gradingGuid, out String errorMessage)
        {
            errorMessage = "";
            delInternetSaveGrading lHandler = evInternetSaveGrading;
            return lHandler != null && lHandler(gradingGuid, out errorMessage);
        }

        public kSalesChannelInfo[] InternetGetSalesChannels(out ArrayList holdSalesChannelsInfo, out String errorMessage)
        {
            // Both out values are set before the handler runs; with no handler the caller gets
            // null for the hold list and for the result.
            holdSalesChannelsInfo = null;
            errorMessage = "";
            delInternetGetSalesChannels lHandler = evInternetGetSalesChannels;
            return lHandler == null ? null : lHandler(out holdSalesChannelsInfo, out errorMessage);
        }

        public Boolean InternetUpdateSalesChannels(ArrayList holdSalesChannelsInfo, kSalesChannelInfo[] selectedChannels, out String errorMessage)
        {
            errorMessage = "";
            delInternetUpdateSalesChannels lHandler = evInternetUpdateSalesChannels;
            // False with an empty message when no handler is attached, which the caller cannot
            // tell apart from a handler that fails and writes "".
            return lHandler != null && lHandler(holdSalesChannelsInfo, selectedChannels, out errorMessage);
        }

        public kFacilityInfo[] InternetGetFacilities(out ArrayList holdFacilities, out String errorMessage)
        {
            holdFacilities = null;
            errorMessage = "";
            delInternetGetFacilities lHandler = evInternetGetFacilities;
            // Same pattern as InternetGetSalesChannels: with no handler the hold list and the
            // result are null and the message is "".
            return lHandler == null ? null : lHandler(out holdFacilities, out errorMessage);
        }

        public Boolean InternetUpdateFacilities(ArrayList holdFacilities, kFacilityInfo[] selectedFacilities, out String errorMessage)
        {
            errorMessage = "";
            delInternetUpdateFacilities lHandler = evInternetUpdateFacilities;
            return lHandler != null && lHandler(holdFacilities, selectedFacilities, out errorMessage);
        }
    }
}
