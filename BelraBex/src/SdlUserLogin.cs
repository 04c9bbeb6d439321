/*
 * Tracks which users are logged into which application type as rows in SsLoggedInUsers, keyed by
 * UserID and AppType. IsLoggedOn and LogIn draw a new LoggedInUserID from SdlSequence, then insert
 * a row only when none exists for that pair. LogOut deletes the pair's rows.
 */
using System;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
	public class SdlUserLogin
	{
		public static bool IsLoggedOn(int pCurrentUserID, Enums.ShAppTypes pAppType)
		{
			bool isLoggedOn = false;
			// A non-positive user ID returns false without touching the database.
			if (pCurrentUserID <= 0)
			{
				return isLoggedOn;
			}
			SqlConnection sqlConn = Utils.newConnection();
			try
			{
				int nextId = SdlSequence.GetNextValue("SsLoggedInUsers");
				// One batch both checks and reserves: if no row exists, it inserts one and selects
				// 0; otherwise it selects 1. So true means a row was already there, while false
				// for a valid user means this call has just created the reservation.
				string sql = "IF ((SELECT COUNT (*) FROM SsLoggedInUsers WHERE UserID=" + pCurrentUserID.ToString() + " AND AppType=" + ((int)pAppType).ToString() + ") = 0) BEGIN " 
							+ "INSERT INTO SsLoggedInUsers (UserID, AppType, LoggedInUserID) VALUES (" + Utils.SQLSetIdStr(pCurrentUserID) 
							+ "," + ((int)pAppType).ToString() + "," + nextId.ToString() + ") " 
							+ "SELECT 0 END ELSE SELECT 1";
				sqlConn.Open();
				SqlCommand sqlCmd = new SqlCommand(sql, sqlConn);
				SqlDataReader sqlReader = sqlCmd.ExecuteReader();
				if (sqlReader.Read())
				{
					isLoggedOn = (Utils.SQLGetId(sqlReader, 0) > 0);
				}
				sqlReader.Close();
				sqlConn.Close();
			}
			catch(Exception ex)
			{
				sqlConn.Close();
				throw new Exception("Could not load user details", ex);
			}
			return isLoggedOn;
		}
		public static bool LogIn(int pCurrentUserID, Enums.ShAppTypes pAppType)
		{
			SqlConnection sqlConn = Utils.newConnection();
			if (pCurrentUserID <= 0)
			{
				return false;
			}
			try
			{
				int nextId = SdlSequence.GetNextValue("SsLoggedInUsers");
				string sql = "IF ((SELECT COUNT (*) FROM SsLoggedInUsers WHERE UserID=" + pCurrentUserID.ToString() + " AND AppType=" + ((int)pAppType).ToString() + ") = 0) INSERT INTO SsLoggedInUsers (UserID, AppType, LoggedInUserID) VALUES (" + Utils.SQLSetIdStr(pCurrentUserID) + "," + ((int)pAppType).ToString() + "," + nextId.ToString() + ")";
				sqlConn.Open();
				SqlCommand sqlCmd = new SqlCommand(sql, sqlConn);
				// Returns true whenever no exception occurs, whether or not a row was inserted.
				sqlCmd.ExecuteNonQuery(); 
				sqlConn.Close();
			}
			catch(Exception ex)
			{
				sqlConn.Close();
                throw new Exception("Could not add user reservations", ex);
			}
			return true;
		}

		public static bool LogOut(int pCurrentUserID, Enums.ShAppTypes pAppType)
		{
			bool saveSucceed = false;
			SqlConnection sqlConn = Utils.newConnection();
			if (pCurrentUserID > 0)
			{
				try
				{
					sqlConn.Open();
					SqlCommand cmd = new SqlCommand("DELETE FROM SsLoggedInUsers WHERE UserID=" + pCurrentUserID.ToString() + " AND AppType=" + ((int)pAppType).ToString(), sqlConn);
					// True only when at least one row was deleted; a non-positive ID or a user
					// with no row gives false.
					saveSucceed = (cmd.ExecuteNonQuery() > 0);
					sqlConn.Close();
				}
				catch(Exception ex)
				{
					sqlConn.Close();
					throw new Exception("Could not remove reservation", ex);
				}
			}
			return saveSucceed;
		}
	}
}
