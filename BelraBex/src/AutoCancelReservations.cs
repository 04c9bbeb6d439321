/*
 * Automatically cancels provisional reservations using the settings row in AutoCancelReservations.
 * DoAutoCancelReservations loads those settings and runs two reservation queries: one with the
 * warning day count, one with the cancel day count. Warned reservations get SMS and email
 * messages, a channel report and a follow-up note. Due reservations are cancelled, unless payments
 * or invoices stop that, in which case the venue manager is emailed instead. Message templates go
 * through replaceVariables, which fills #-placeholders from SdlCache.ActiveVenue and the
 * reservation, and each recipient list is built from the reservation's contacts, its booking
 * account and its agent.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Services;
using SBase;
using BelraBex;
using System.Net;
using System.IO;

namespace BelraBex
{
  /// <summary>
  /// Holds one settings row, with a warning stage and a cancel stage that each have a subject,
  /// message, day count and SMS/email flags.
  /// </summary>
  public class AutoCancelReservations : AutoCancelReservationsClass
  {
    /// <summary>
    /// Uses a throwaway instance to call Load; the object returned is a separate copy, not the
    /// instance created here.
    /// </summary>
    public static AutoCancelReservations StaticLoad()
    {
      AutoCancelReservations mResult = new AutoCancelReservations();
      return mResult.Load();
    }
    /// <summary>
    /// Each row read overwrites this instance's properties and then takes a MemberwiseClone
    /// snapshot, so the result holds the last row read. On an empty table the result is a new
    /// default instance and this instance stays unchanged. Any failure is rethrown wrapped, with
    /// the cause as inner exception.
    /// </summary>
    public AutoCancelReservations Load()
    {
      AutoCancelReservations mResult = new AutoCancelReservations();
      try
      {
        string mSQLStr = " SELECT AutoCancelID,ByCreatedDate,WarningSubject,WarningMessage,WarningDays,WarningEmail,WarningSMS,CancelSubject,CancelMessage,CancelDays,CancelEmail,CancelSMS" +
                         " FROM AutoCancelReservations";
        using (SqlConnection mConn = (SqlConnection)Utils.newConnection())
        using (SqlCommand mCmd = new SqlCommand(mSQLStr, mConn))
        {
          mConn.Open();
          using (SqlDataReader mReader = mCmd.ExecuteReader())
          {
            if (mReader != null && mReader.HasRows)
            {
              while (mReader.Read())
              {
                AutoCancelID = Utils.SQLGetId(mReader, 0);
                ByCreatedDate = Utils.SQLGetBoolean(mReader, 1);
                WarningSubject = Utils.SQLGetString(mReader, 2);
                WarningMessage = Utils.SQLGetString(mReader, 3);
                WarningDays = Utils.SQLGetId(mReader, 4);
                WarningEmail = Utils.SQLGetBoolean(mReader, 5);
                WarningSMS = Utils.SQLGetBoolean(mReader, 6);
                CancelSubject = Utils.SQLGetString(mReader, 7);
                CancelMessage = Utils.SQLGetString(mReader, 8);
                CancelDays = Utils.SQLGetId(mReader, 9);
                CancelEmail = Utils.SQLGetBoolean(mReader, 10);
                CancelSMS = Utils.SQLGetBoolean(mReader, 11);
                // Cloning after each row keeps the returned object apart from this instance, which
                // keeps being overwritten.
                mResult = (AutoCancelReservations)this.MemberwiseClone();
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new Exception("AutoCancelReservations : Error in AutoCancelReservations table, could not load data...", ex);
      }
      return mResult;
    }

    /// <summary>
    /// Inserts when AutoCancelID is zero or less and updates otherwise. It returns true when at
    /// least one row was affected, so an UPDATE whose ID matches no row returns false.
    /// </summary>
    public Boolean Save()
    {
      string mSQLStr;
      Boolean mResult = false;
      try
      {
        if (AutoCancelID <= 0)
          mSQLStr = " INSERT INTO AutoCancelReservations ( AutoCancelID,ByCreatedDate,WarningSubject,WarningMessage,WarningDays,WarningEmail,WarningSMS,CancelSubject,CancelMessage,CancelDays,CancelEmail,CancelSMS)" +
                    " VALUES (@AutoCancelID,@ByCreatedDate,@WarningSubject,@WarningMessage,@WarningDays,@WarningEmail,@WarningSMS,@CancelSubject,@CancelMessage,@CancelDays,@CancelEmail,@CancelSMS)";
        else
          mSQLStr = "UPDATE AutoCancelReservations SET ByCreatedDate=@ByCreatedDate,WarningSubject=@WarningSubject,WarningMessage=@WarningMessage,WarningDays=@WarningDays,WarningEmail=@WarningEmail,WarningSMS=@WarningSMS" +
                    ",CancelSubject=@CancelSubject,CancelMessage=@CancelMessage,CancelDays=@CancelDays,CancelEmail=@CancelEmail,CancelSMS=@CancelSMS WHERE AutoCancelID=@AutoCancelID";

        using (SqlConnection mConn = (SqlConnection)Utils.newConnection())
        using (SqlCommand mCmd = new SqlCommand(mSQLStr, mConn))
        {
          // The new sequence value is assigned only after the statement text above was chosen;
          // doing this first would make the check pick UPDATE for a row that does not exist yet.
          // This object keeps the new ID, so a second Save on it updates.
          if (AutoCancelID <= 0)
            AutoCancelID = SdlSequence.GetNextValue("AutoCancelReservations");

          mCmd.Parameters.Add("@AutoCancelID", System.Data.SqlDbType.Int).Value = AutoCancelID;
          mCmd.Parameters.Add("@ByCreatedDate", System.Data.SqlDbType.Bit).Value = ByCreatedDate;
          mCmd.Parameters.Add("@WarningSubject", System.Data.SqlDbType.VarChar).Value = WarningSubject;
          mCmd.Parameters.Add("@WarningMessage", System.Data.SqlDbType.VarChar).Value = WarningMessage;
          mCmd.Parameters.Add("@WarningDays", System.Data.SqlDbType.Int).Value = WarningDays;
          mCmd.Parameters.Add("@WarningEmail", System.Data.SqlDbType.Bit).Value = WarningEmail;
          mCmd.Parameters.Add("@WarningSMS", System.Data.SqlDbType.Bit).Value = WarningSMS;
          mCmd.Parameters.Add("@CancelSubject", System.Data.SqlDbType.VarChar).Value = CancelSubject;
          mCmd.Parameters.Add("@CancelMessage", System.Data.SqlDbType.VarChar).Value = CancelMessage;
          mCmd.Parameters.Add("@CancelDays", System.Data.SqlDbType.Int).Value = CancelDays;
          mCmd.Parameters.Add("@CancelEmail", System.Data.SqlDbType.Bit).Value = CancelEmail;
          mCmd.Parameters.Add("@CancelSMS", System.Data.SqlDbType.Bit).Value = CancelSMS;

          mConn.Open();
          mResult = mCmd.ExecuteNonQuery() > 0;
        }
      }
      catch (Exception mex)
      {
        throw new System.Exception("Could not save AutoCancelReservations data... ", mex);
      }
      return mResult;
    }

    /// <summary>
    /// Does nothing unless the active venue has AutoCancelReservations switched on. The warning
    /// pass runs fully before the cancel pass, and both use the one settings object loaded here.
    /// </summary>
    public static void DoAutoCancelReservations()
    {
      if (!(SdlCache.ActiveVenue.AutoCancelReservations))
        return;

      AutoCancelReservations mSettings = StaticLoad();

      //--> warnings
      foreach (AutoCancelReservationStruct mRes in getAllAutoCancelReservations(false))
      {
        sendWarningMessages(mRes, mSettings);
      }

      //--> cancellations
      foreach (AutoCancelReservationStruct mRes in getAllAutoCancelReservations(true))
      {
        // A reservation with any uncancelled payment or invoiced transaction is left active, and
        // only the manager notice is sent.
        if (mRes.HasPayments || mRes.IsInvoiced)
        {
          sendCanNotAutoCancelEmail(mRes);
        }
        else
        {
          string mNotes = "Auto-canceled by system, based on auto cancel settings.";
          // Transactions are cancelled, the activity is logged and the guest is messaged only when
          // CancelReservation reports success.
          if (SdhReservation.CancelReservation(mRes.ReservationID, mNotes, SdlCache.ActiveVenue.InterfaceUserID))
          {
            SdhTransaction.CancelAllTransactions(mRes.ReservationID, false, "Reservation was " + mNotes, SdlCache.ActiveVenue.InterfaceUserID, true);
            SdlActivityLog.AddActivity("Provisional reservation #" + mRes.ReservationID + " (folio) automatically cancelled due to auto cancel functionality", Enums.ActivityCategory.Reservation, mRes.ReservationID,SdlCache.ActiveVenue.InterfaceUserID);
            sendCancelationMessage(mRes, mSettings);
          }
        }
      }

      // Runs once after both passes, including when neither query returned rows.
      SRSInterface.ResendSRSReservations();
    }
    private static List<AutoCancelReservationStruct> getAllAutoCancelReservations(Boolean pCancel)
    {
      List<AutoCancelReservationStruct> mResList = new List<AutoCancelReservationStruct>();

      try
      {
        string mDays = "(SELECT " + (pCancel ? "CancelDays" : "WarningDays") + " FROM AutoCancelReservations)";
        // Counts the reservation's transactions that are not cancelled and carry a payment type; a
        // count above zero marks the reservation as paid.
        string mHasPayments = " SELECT  COUNT(*) FROM SdTransactions T WHERE T.ReservationID = R.ReservationID AND T.Cancel_TransactionID IS NULL AND T.PaymentTypeID IS NOT NULL";
        // Counts uncancelled transactions that appear in SxInvoiceTransaction.
        string mIsInvoiced = " SELECT  COUNT(*) FROM SdTransactions T WHERE T.ReservationID = R.ReservationID AND T.Cancel_TransactionID IS NULL AND T.TransactionID IN (SELECT SXI.TransactionID FROM SxInvoiceTransaction SXI)";

        // Both branches select the same nine columns in the same order, because the reader below
        // reads them by ordinal. The guest name comes back as first and last name joined by a
        // comma, with NULL parts turned into empty text.
        string mSQLStr = "DECLARE @Days AS INT " +
                          "SET @Days = " + mDays +
                          ";IF((SELECT ByCreatedDate FROM AutoCancelReservations) = " + Utils.SQLBoolean(true) + ")" +
                          "(SELECT R.ReservationID,R.Group_ReservationID,(" + mHasPayments + ")," + "(" + mIsInvoiced + ")," + "(SELECT ISNULL(C.Firstname,'') + ',' + ISNULL(C.Lastname,'') " +
                          "FROM SdContacts C WHERE C.ContactID=R.ContactID),R.DateArrival,R.DateDepart,R.DepositAmount,R.AutoCancelDate " +
                          "FROM SdReservations R WHERE " + Utils.SQLSetDateNoTimeStr("DATEADD(DAY, @Days, R.DateCreated)") + " = " +
                          Utils.SQLSetDateNoTimeStr("GETDATE()") + " AND R.IsActive=" + Utils.SQLBoolean(true) + " AND R.ReservationStatusID=" + ((int)Enums.ReservationStatus.Reservation).ToString()
                          + ")ELSE" + "(SELECT R.ReservationID,R.Group_ReservationID,(" + mHasPayments + ")," + "(" + mIsInvoiced + ")," +
                          "(SELECT ISNULL(C.Firstname,'') + ',' + ISNULL(C.Lastname,'') FROM SdContacts C WHERE C.ContactID=R.ContactID),R.DateArrival,R.DateDepart,R.DepositAmount,R.AutoCancelDate" +
                          " FROM SdReservations R WHERE " + Utils.SQLSetDateNoTimeStr("R.DateArrival") + " = " +
                         Utils.SQLSetDateNoTimeStr("DATEADD(DAY, @Days, GETDATE())") + " AND R.IsActive=" + Utils.SQLBoolean(true) + " AND R.ReservationStatusID=" + ((int)Enums.ReservationStatus.Reservation).ToString()
                         + ")";

        using (SqlConnection mConn = (SqlConnection)Utils.newConnection())
        using (SqlCommand mCmd = new SqlCommand(mSQLStr, mConn))
        {
          mConn.Open();
          using (SqlDataReader mReader = mCmd.ExecuteReader())
          {
            if (mReader != null && mReader.HasRows)
            {
              while (mReader.Read())
              {
                AutoCancelReservationStruct mRes = new AutoCancelReservationStruct();
                mRes.ReservationID = Utils.SQLGetId(mReader, 0);
                mRes.GroupReservationID = Utils.SQLGetId(mReader, 1);
                mRes.HasPayments = Utils.SQLGetId(mReader, 2) > 0;
                mRes.IsInvoiced = Utils.SQLGetId(mReader, 3) > 0;
                // The trimmed name is split on commas, so "Ann,Lee" gives "Ann" and "Lee". A name
                // that itself holds a comma keeps only its first two pieces. The pieces are not
                // trimmed here; replaceVariables trims them when they are used.
                string[] mContactName = Utils.SQLGetString(mReader, 4).Trim().Split(',');
                mRes.GuestFirstName = mContactName[0];
                mRes.GuestLastName = mContactName.Length > 1 ? mContactName[1] : string.Empty;
                mRes.DateArrival = Utils.SQLGetDateTime(mReader, 5);
                mRes.DateDeparture = Utils.SQLGetDateTime(mReader, 6);
                mRes.DepositAmount = Utils.SQLGetDecimal(mReader, 7);
                mRes.AutoCancelDate = Utils.SQLGetDateTime(mReader, 8);

                mResList.Add(mRes);
              }
            }
          }
        }
      }
      catch (Exception mex)
      {
        throw new System.Exception("AutoCancelReservations : Error could not load warning reservations data...", mex);
      }
      return mResList;
    }

    /// <summary>
    /// The SMS and email are each sent only when their flag is set. The CCInvalid report is made
    /// only when CanReportToBookingCom allows it. The follow-up note is created in every case,
    /// whether or not any message went out.
    /// </summary>
    private static void sendWarningMessages(AutoCancelReservationStruct pRes, AutoCancelReservations pAutoCancelDetails)
    {
      if (pAutoCancelDetails.WarningSMS)
      {
        sendAutoCancelSMS(pRes, pAutoCancelDetails.WarningSubject, pAutoCancelDetails.WarningMessage);
      }
      if (pAutoCancelDetails.WarningEmail)
      {
        sendAutoCancelEmail(pRes, pAutoCancelDetails.WarningSubject, pAutoCancelDetails.WarningMessage);
      }
      SdhReservation mSdhReservation = new SdhReservation(pRes.ReservationID);
      if (SdhReservation.CanReportToBookingCom(mSdhReservation, Enums.BookingComReportType.CCInvalid, DateTime.MinValue))
        mSdhReservation.ReportToBookingCom(Enums.BookingComReportType.CCInvalid, false);
      createAutoCancelNote(pRes);
    }

    /// <summary>
    /// Mirrors the warning step with the cancel texts and the CancelDueToInvalidCC report, but adds
    /// no note.
    /// </summary>
    private static void sendCancelationMessage(AutoCancelReservationStruct pRes, AutoCancelReservations pAutoCancelDetails)
    {
      if (pAutoCancelDetails.CancelSMS)
      {
        sendAutoCancelSMS(pRes, pAutoCancelDetails.CancelSubject, pAutoCancelDetails.CancelMessage);
      }
      if (pAutoCancelDetails.CancelEmail)
      {
        sendAutoCancelEmail(pRes, pAutoCancelDetails.CancelSubject, pAutoCancelDetails.CancelMessage);
      }
      SdhReservation mSdhReservation = new SdhReservation(pRes.ReservationID);
      if (SdhReservation.CanReportToBookingCom(mSdhReservation, Enums.BookingComReportType.CancelDueToInvalidCC, DateTime.MinValue))
        mSdhReservation.ReportToBookingCom(Enums.BookingComReportType.CancelDueToInvalidCC, false);
    }

    /// <summary>
    /// Adds a note due on the reservation's AutoCancelDate and assigns it to the venue's
    /// EmployeeNotifyID. The -1 and empty values leave the note unlinked to any contact, account,
    /// quote or group.
    /// </summary>
    private static void createAutoCancelNote(AutoCancelReservationStruct pRes)
    {
      SdlNote mSdlNote = new SdlNote(-1);
      mSdlNote.NoteID = -1;
      mSdlNote.Description = "Reservation " + pRes.ReservationID.ToString() + " (folio) has been sent a cancellation warning and will be cancelled on " + pRes.AutoCancelDate.ToString() + ". You can extend the cancellation date on the reservation";
      mSdlNote.EntityText = "";
      mSdlNote.UserID = SdlCache.ActiveVenue.EmployeeNotifyID;
      mSdlNote.ReservationID = pRes.ReservationID;
      mSdlNote.NoteEntityID = -1;
      mSdlNote.DueDate = pRes.AutoCancelDate;
      mSdlNote.FirstName = "";
      mSdlNote.Lastname = "";
      mSdlNote.IsReminded = false;
      mSdlNote.ContactID = -1;
      mSdlNote.AccountID = -1;
      mSdlNote.UserCreatedID = -1;
      mSdlNote.QuoteID = -1;
      mSdlNote.EmployeeGroupID = -1;
      mSdlNote.EmployeeGroupName = "";
      mSdlNote.FirstEmployeeCompletes = false;
      mSdlNote.MasterNoteID = -1;
      mSdlNote.CreatedByName = string.Empty;
      mSdlNote.BDCReviewID = string.Empty;
      // The activity entry is written only when the save succeeds, and it uses the NoteID that
      // Save gives the note.
      if (mSdlNote.Save(SdlCache.ActiveVenue.InterfaceUserID))
      {
        SdlActivityLog.AddActivity("AutoCancel Note Added ,note : #" + mSdlNote.NoteID.ToString(), Enums.ActivityCategory.Reservation, pRes.ReservationID,SdlCache.ActiveVenue.InterfaceUserID);
      }
    }

    /// <summary>
    /// Returns at once when the venue does not allow the SMS web service. Otherwise it builds one
    /// message with fixed sender settings, addresses it to the recipients from getSMSRecipients,
    /// and hands it to GuestOnlineAccount.SendSMS together with the venue's name and cell number.
    /// </summary>
    private static Boolean sendAutoCancelSMS(AutoCancelReservationStruct pRes, string pSubject, string pBody)
    {
      Boolean mResult = false;
      if (!SdlCache.ActiveVenue.AllowSMSWebservice)
        return mResult;

      LANREVO.SMSService.SMSMessage mSMSMessage = new LANREVO.SMSService.SMSMessage()
      {
        CustomerID = "<SMS_CUSTOMER_ID>",
        SenderEMail = "sms-sender@lordalia.example",
        Password = "<SMS_PASSWORD>",
        AppName = "Lordalia CRM",
        AppVersion = "1.0",
        AppBuild = "199",
        SenderName = "Lordalia Auto Cancel Reservations",
        SenderID = "",
        SMSCID = "",
        Type = 0,
        DataHeader = "",
        DataEncoding = "A",
        DataClass = "1",
        TTL = 6
      };

      System.TimeSpan mHours = new System.TimeSpan();
      mSMSMessage.ToSendDate.Add(mHours);
      LANREVO.SMSService.SMSRecipient[] mRecipients = getSMSRecipients(pRes.ReservationID);
      mSMSMessage.Recipient = mRecipients;

      // Subject and body are joined into one SMS text. replaceVariables also turns line breaks
      // into HTML markup, so that markup is turned back into plain text for the SMS.
      mSMSMessage.Data = toSMSText(replaceVariables(pSubject, pRes) + "\n\n" + replaceVariables(pBody, pRes));

      GuestOnlineAccount.SendSMS(mSMSMessage, SdlCache.ActiveVenue.InterfaceUserID, SdlCache.ActiveVenue.Name,SdlCache.ActiveVenue.GOSMsgCellNo);

      return mResult;
    }
    /// <summary>
    /// Undoes the two kinds of HTML that replaceVariables adds. The link markup "&lt;span&gt;Click
    /// &lt;a href='X'&gt;&lt;u&gt;Here&lt;/u&gt;&lt;/a&gt;&lt;/span&gt;" becomes "Click X", and
    /// each &lt;br/&gt; becomes a newline. Markup written any other way is left as it is.
    /// </summary>
    private static string toSMSText(string pText)
    {
      string mText = Regex.Replace(pText, "<span>Click <a href='([^']*)'><u>Here</u></a></span>", "Click $1");
      return mText.Replace("<br/>", "\n");
    }
    /// <summary>
    /// The first recipient becomes the To address and the others are added as CC. The sender is the
    /// venue's EmailManager, or a fixed no-reply address when that is empty. If there are no
    /// recipients, indexing the first one throws; that is caught, logged, and false is returned.
    /// </summary>
    private static Boolean sendAutoCancelEmail(AutoCancelReservationStruct pRes, string pSubject, string pBody)
    {
      Boolean mResult = false;

      try
      {
        string[] mRecipients = getEmailRecipients(pRes.ReservationID);
        MailAddress mMailFrom = new MailAddress(!string.IsNullOrEmpty(SdlCache.ActiveVenue.EmailManager) ? SdlCache.ActiveVenue.EmailManager : "no-reply@lordalia.example");
        MailAddress mMailTo = new MailAddress(mRecipients[0]);
        MailMessage mEmail = new MailMessage(mMailFrom, mMailTo);
        
        // This flag does not last: sendEmail sets IsBodyHtml to true before sending, so the <br/>
        // breaks from replaceVariables show as line breaks.
        mEmail.IsBodyHtml = false;
        for (int k = 1; k < mRecipients.Length; k++)
        {
          mEmail.CC.Add(mRecipients[k]);
        }
        mEmail.Subject = replaceVariables(pSubject, pRes).ToString();
        mEmail.Body = replaceVariables(pBody, pRes).ToString();

        sendEmail(mEmail);
        // When the venue has a manager address, the manager also gets a separate copy of the same
        // subject and body.
        if (!string.IsNullOrEmpty(SdlCache.ActiveVenue.EmailManager))
        {
          MailMessage emailDebug = new MailMessage(mMailFrom, mMailFrom)
          {
            IsBodyHtml = false,
            Subject = mEmail.Subject,
            Body = mEmail.Body
          };
          sendEmail(emailDebug);
        }
        mResult = true;
      }
      catch (Exception mEx)
      {
        Utils.WriteLog(mEx, Utils.LogType.ERROR);
        mResult = false;
      }

      return mResult;
    }

    /// <summary>
    /// Collects cell numbers in three groups. First come reservation contacts that have an account
    /// and a cell number. If there is a booking account, next comes the booked-by contact's cell,
    /// or else the account's own cell. If there is an agent, last comes the payment contact's cell,
    /// or else the agent account's cell. The same number can appear more than once when one person
    /// fills several roles.
    /// </summary>
    private static LANREVO.SMSService.SMSRecipient[] getSMSRecipients(int pResID)
    {
      List<LANREVO.SMSService.SMSRecipient> mRecipients = new List<LANREVO.SMSService.SMSRecipient>();

      SdhReservation mReservation = new SdhReservation();
      mReservation.Load(pResID);

      //--> Reservation Contacts
      if (mReservation.Contacts != null && mReservation.Contacts.Count > 0)
      {
        foreach (SdlContact mContact in mReservation.Contacts)
        {
          if (mContact.HaveAccount && !string.IsNullOrEmpty(mContact.TelNumberCell))
          {
            LANREVO.SMSService.SMSRecipient mRecipient = new LANREVO.SMSService.SMSRecipient()
            {
              Name = mContact.Firstname + " " + mContact.Lastname,
              Mobile = mContact.TelNumberCell,
              Seq_No = 1
            };
            mRecipients.Add(mRecipient);
          }
        }
      }

      //--> Account
      if (mReservation.OtherAccID > 0)
      {
        string mSMSTypeName = string.Empty;
        string mAccCell = string.Empty;
        SdlContact mContact = SdlContact.getContact(mReservation.BookedByContactID);
        if (!string.IsNullOrEmpty(mContact.TelNumberCell))
        {
          LANREVO.SMSService.SMSRecipient mRecipient = new LANREVO.SMSService.SMSRecipient()
          {
            Name = mContact.Firstname + " " + mContact.Lastname,
            Mobile = mContact.TelNumberCell,
            Seq_No = 1
          };
          mRecipients.Add(mRecipient);
        }
        else if (SdlAccount.GetAccountEmailCell(mReservation.OtherAccID, out mSMSTypeName, out mAccCell))
        {
          LANREVO.SMSService.SMSRecipient mRecipient = new LANREVO.SMSService.SMSRecipient()
          {
            Name = "",
            Mobile = mAccCell,
            Seq_No = 1
          };
          mRecipients.Add(mRecipient);
        }
      }

      //--> Agent
      if (mReservation.AgentID > 0)
      {
        string mSMSTypeName = string.Empty;
        string mAccCell = string.Empty;

        SdlContact mContact = SdlContact.getContact(mReservation.PaymentContactID);
        if (!string.IsNullOrEmpty(mContact.TelNumberCell))
        {
          LANREVO.SMSService.SMSRecipient mRecipient = new LANREVO.SMSService.SMSRecipient()
          {
            Name = mContact.Firstname + " " + mContact.Lastname,
            Mobile = mContact.TelNumberCell,
            Seq_No = 1
          };
          mRecipients.Add(mRecipient);
        }
        else if (SdlAccount.GetAccountEmailCell(mReservation.AgentID, out mSMSTypeName, out mAccCell))
        {
          LANREVO.SMSService.SMSRecipient mRecipient = new LANREVO.SMSService.SMSRecipient()
          {
            Name = "",
            Mobile = mAccCell,
            Seq_No = 1
          };
          mRecipients.Add(mRecipient);
        }
      }

      return mRecipients.ToArray();
    }
    /// <summary>
    /// Uses the same three-group order as getSMSRecipients, and that order matters: the first
    /// address becomes the To address in sendAutoCancelEmail. Contacts count only if they have an
    /// account and a non-empty address.
    /// </summary>
    private static string[] getEmailRecipients(int pResID)
    {
      List<string> mRecipients = new List<string>();

      SdhReservation mReservation = new SdhReservation();
      mReservation.Load(pResID);

      //--> Contacts
      if (mReservation.Contacts != null && mReservation.Contacts.Count > 0)
      {
        foreach (SdlContact mContact in mReservation.Contacts)
        {
          if (mContact.HaveAccount && !string.IsNullOrEmpty(mContact.EmailAddress))
          {
            mRecipients.Add(mContact.EmailAddress);
          }
        }
      }
      //--> Account
      if (mReservation.OtherAccID > 0)
      {
        string mAccEmail = string.Empty;
        string mAccCell = string.Empty;

        SdlContact mContact = SdlContact.getContact(mReservation.BookedByContactID);
        if (!string.IsNullOrEmpty(mContact.EmailAddress))
        {
          mRecipients.Add(mContact.EmailAddress);
        }
        else if (SdlAccount.GetAccountEmailCell(mReservation.OtherAccID, out mAccEmail, out mAccCell))
        {
          // The agent branch below applies the same empty check, so an empty address never
          // reaches the recipient list.
          if (!string.IsNullOrEmpty(mAccEmail))
            mRecipients.Add(mAccEmail);
        }
      }
      //--> Agent
      if (mReservation.AgentID > 0)
      {
        string mAccEmail = string.Empty;
        string mAccCell = string.Empty;
        SdlContact mContact = SdlContact.getContact(mReservation.PaymentContactID);
        if (!string.IsNullOrEmpty(mContact.EmailAddress))
        {
          mRecipients.Add(mContact.EmailAddress);
        }
        else if (SdlAccount.GetAccountEmailCell(mReservation.AgentID, out mAccEmail, out mAccCell))
        {
          if (!string.IsNullOrEmpty(mAccEmail))
            mRecipients.Add(mAccEmail);
        }
      }

      return mRecipients.ToArray();
    }
    /// <summary>
    /// Tells the venue manager why a reservation was not cancelled. With both flags set, the body
    /// reads "Could not auto cancel reservation as invoice/s and payment/s have been recorded on
    /// reservation". An empty EmailManager makes MailAddress throw, which is logged and returns
    /// false.
    /// </summary>
    private static Boolean sendCanNotAutoCancelEmail(AutoCancelReservationStruct pRes)
    {
      Boolean mResult = false;

      try
      {
        string mSubject = "Cancellation of Folio: " + pRes.ReservationID.ToString();
        string mBody = "Could not auto cancel reservation as ";

        if (pRes.IsInvoiced && pRes.HasPayments)
        {
          mBody += "invoice/s and payment/s";
        }
        else
        {
          if (pRes.IsInvoiced)
            mBody += "invoice/s";
          if (pRes.HasPayments)
            mBody += "payment/s";
        }
        mBody += " have been recorded on reservation";

        MailAddress mMailFrom = new MailAddress("no-reply@lordalia.example");
        MailAddress mMailTo = new MailAddress(SdlCache.ActiveVenue.EmailManager);

        MailMessage mEmail = new MailMessage(mMailFrom, mMailTo);
        mEmail.IsBodyHtml = true;

        mEmail.Subject = mSubject;
        mEmail.Body = mBody;
        //send e-mail
        NetworkCredential networkCredential = new NetworkCredential("<SMTP_USERNAME>", "<SMTP_PASSWORD>");

        // The port is 587 when a file named 587.port exists in the application's base directory,
        // and 25 otherwise; SSL is on in both cases.
        SmtpClient mSMTP = new SmtpClient
        {
          Host = "mail.lordalia.example",
          Port = File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\587.port") ? 587 : 25,
          Credentials = networkCredential,
          EnableSsl = true
        };

        mSMTP.Send(mEmail);

        mResult = true;
      }
      catch (Exception mEx)
      {
        Utils.WriteLog(mEx, Utils.LogType.ERROR);
        mResult = false;
      }

      return mResult;
    }

    /// <summary>
    /// Newlines become &lt;br/&gt; first, so newlines inside venue values inserted afterwards stay
    /// as they are. #VenueTelAfterHours must be replaced before #VenueTel, because otherwise
    /// "#VenueTel" would match the start of the longer placeholder and leave "AfterHours" behind.
    /// Dates use the "dd MMMM yyyy" format, and the deposit is the currency symbol plus two
    /// decimals.
    /// </summary>
    private static string replaceVariables(string pString, AutoCancelReservationStruct pRes)
    {
      StringBuilder mStrBuilder = new StringBuilder(pString);
      mStrBuilder.Replace("\n", "<br/>");
      mStrBuilder.Replace("#VenueName", SdlCache.ActiveVenue.Name.Trim());
      mStrBuilder.Replace("#VenueCancellationPolicy", SdlCache.ActiveVenue.CancellationPolicy.Trim());
      mStrBuilder.Replace("#VenueEmail", SdlCache.ActiveVenue.EmailManager.Trim());
      mStrBuilder.Replace("#VenueTelAfterHours", SdlCache.ActiveVenue.TelAfterHours.Trim());
      mStrBuilder.Replace("#VenueTel", SdlCache.ActiveVenue.TelBusiness.Trim());
      mStrBuilder.Replace("#VenueFax", SdlCache.ActiveVenue.TelFax.Trim());
      mStrBuilder.Replace("#VenueWebsite", SdlCache.ActiveVenue.WebSite.Trim());
      mStrBuilder.Replace("#Folio", pRes.ReservationID.ToString().Trim());
      mStrBuilder.Replace("#ArrivalDate", pRes.DateArrival.ToString("dd MMMM yyyy"));
      mStrBuilder.Replace("#DepartureDate", pRes.DateDeparture.ToString("dd MMMM yyyy"));
      mStrBuilder.Replace("#DepositAmount", SdlCache.ActiveVenue.CurrencySymbol + pRes.DepositAmount.ToString("0.00"));
      mStrBuilder.Replace("#GuestFirstname", pRes.GuestFirstName.Trim());
      mStrBuilder.Replace("#GuestSurname", pRes.GuestLastName.Trim());

      //--> get variables
      SdhReservation mRes = new SdhReservation(pRes.ReservationID);

      string mBasePath = "https://services.lordalia.example/LordaliaBPay/BPayLink.aspx/";
      // The base path changes when the venue's CRSAddress contains "crsdebug" or "crsdev", in any
      // letter case.
      if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdebug"))
        mBasePath = "https://internal.lordalia.example/LordaliaBPayDebug/BPayLink.aspx/";
      else if (SdlCache.ActiveVenue.CRSAddress.ToLower().Contains("crsdev"))
        mBasePath = "https://internal.lordalia.example/LordaliaBPayDebug/BPayLink.aspx/";

      // The link carries the description, a reference number, the reservation, the agent, and the
      // contact. The contact is sent as -1 whenever an agent is set.
      string mBaseURL = mBasePath + "?desc=" + getReference("Payment", pRes.ReservationID) + "&reference=" + getBidvestReferenceNumber(pRes.ReservationID, mRes.AgentID, mRes.ContactID) + "&resid="
        + pRes.ReservationID.ToString() + "&accid=" + mRes.AgentID.ToString() + "&cntid=" + ((mRes.AgentID > 0 ? -1 : mRes.ContactID)).ToString() + "&download=false" + "&venueid=" + SdlCache.ActiveVenue.VenueID.ToString();

      // Only spaces are encoded; any other character in the values passes into the link as it is.
      mBaseURL = mBaseURL.ToString().Replace(" ", "%20");

      mStrBuilder = mStrBuilder.Replace("#BPayPayment", "<span>Click <a href='" + mBaseURL + "'><u>Here</u></a></span>");
      // With no deposit, #BPayDeposit is removed. Otherwise it becomes the same link with
      // "&total=" and the deposit formatted to two decimals.
      if (pRes.DepositAmount <= 0)
        mStrBuilder = mStrBuilder.Replace("#BPayDeposit", "");
      else
        mStrBuilder = mStrBuilder.Replace("#BPayDeposit", "<span>Click <a href='" + mBaseURL + "&total=" + pRes.DepositAmount.ToString("0.00") + "'><u>Here</u></a></span>");

      return mStrBuilder.ToString();
    }

    /// <summary>
    /// The time is appended straight after the venue ID with no separator. For example, venue 7,
    /// folio 123 at 14:05:09 gives "Payment - Folio 123 - 7140509".
    /// </summary>
    private static string getReference(string pType, int pReservationID)
    {
      if (pReservationID > 0)
        return pType + " - Folio " + pReservationID + " - " + SdlCache.ActiveVenue.VenueID + DateTime.Now.ToString("HHmmss");
      else
        return pType + " - " + SdlCache.ActiveVenue.VenueID + DateTime.Now.ToString("HHmmss");
    }
    /// <summary>
    /// Builds "V" plus the venue ID, adds "-R" and "-A" parts only for positive IDs, then appends
    /// the current time. For example, venue 7, reservation 123 and account 45 give "V7-R123-A45-"
    /// followed by the timestamp.
    /// </summary>
    private static string getBidvestReferenceNumber(int pResID, int pAccID, int pCntID)
    {
      string mReferenceNumber = "V" + SdlCache.ActiveVenue.VenueID;
      if (pResID > 0)
        mReferenceNumber = mReferenceNumber + "-R" + pResID;
      if (pAccID > 0)
        mReferenceNumber = mReferenceNumber + "-A" + pAccID;

      mReferenceNumber = mReferenceNumber + "-" + DateTime.Now.ToString("yyyy:MM:dd-HH:mm:ss");
      return mReferenceNumber;
    }

    /// <summary>
    /// Always sends as HTML and uses the same port rule as the manager notice. Any exception is
    /// swallowed and false is returned.
    /// </summary>
    private static bool sendEmail(MailMessage pEmail)
    {
      try
      {
        pEmail.IsBodyHtml = true;
        
        NetworkCredential networkCredential = new NetworkCredential("<SMTP_USERNAME>", "<SMTP_PASSWORD>");

        SmtpClient mSMTP = new SmtpClient
        {
          Host = "mail.lordalia.example",
          Port = File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\587.port") ? 587 : 25,
          Credentials = networkCredential,
          EnableSsl = true
        };

        mSMTP.Send(pEmail);
        return true;
      }
      catch (Exception) { return false; }
    }
  }
}
