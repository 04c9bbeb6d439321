/*
 * Serializable value types for matching reservations between a PMS and a CRS. CRSCompare pairs
 * both systems' reservation and group IDs with guest, room, date and money details. CRSCompareRoom
 * counts rooms per room type and channel.
 */
using System;
using System.Data.SqlClient;
using LANREVO.BookingEngine;

namespace LANREVO
{
    [Serializable]
    public struct CRSCompare
    {
        public int PMS_ReservationID;
        public int PMS_Group_ReservationID;
        public int CRS_ReservationID;
        public int CRS_GroupReservationID;
        public bool IsActive;
        public bool IsTempStorage;
        public bool NoShow;
        public decimal Charges;
        public decimal Payments;
        public decimal Expenses;
        public String Room;
        public String RoomType;
        public String Firstname;
        public String Lastname;
        public DateTime DateCreated;
        public DateTime DateArrival;
        public DateTime DateDepart;

    }

    [Serializable]
    public struct CRSCompareRoom
    {
        public int ProductTypeID;
        public String RoomType;
        public String Channel;
        public int Rooms;
    }
}
