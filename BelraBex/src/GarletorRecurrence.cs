namespace BelraBex
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using SBase;

    /// <summary>
    /// A task's recurrence rule, stored one row per RecurrenceID in SdTaskRecurrences. It can
    /// compute the first run date on or after a given date and each run after that. Every result is
    /// also checked against EndDate.
    /// </summary>
    public class SdlRecurrence 
    {
        #region Public Members

        private bool mActive;
        private bool mBinded;
        /// <summary>
        /// Start and end default to the moment the object is created. With the default end, almost
        /// every computed date falls after it, and the find methods return false.
        /// </summary>
        private DateTime mStartDate = DateTime.Now; 
        private DateTime mEndDate = DateTime.Now; 
        private Enums.RecurrenceType mType = Enums.RecurrenceType.Daily; 
        private Enums.OffsetType mOffsetType = Enums.OffsetType.None;
        private bool mFixed = false; 
        private int mInterval = 1; 
        private int mOffset = 1;
        private int mMonth = 1; 
        private Enums.DayType mDayOfWeek = Enums.DayType.Monday;
        /// <summary>
        /// Indexed like System.DayOfWeek, so Sunday is 0 and Saturday is 6.
        /// </summary>
        private bool[] mDaysOfWeek = new bool[7];
        /// <summary>
        /// -1 means no id. A RecurrenceID below zero makes Save insert instead of update.
        /// </summary>
        private int  mTaskID = -1; 
        private int  mRecurrenceID = -1; 

        private bool mToSave = false;

        public bool Active { set { mActive = value; } get { return mActive; } }
        public bool IsBinded { set { mBinded = value; } get { return mBinded; } }
        public int RecurrenceID { set { mRecurrenceID = value; } get { return mRecurrenceID; } }
        public int TaskID { set { mTaskID = value; } get { return mTaskID; } }
        public bool ToSave { set { mToSave = value; } get { return mToSave; } }

        public DateTime StartDate { set { mStartDate = value; } get { return mStartDate; } }
        public DateTime EndDate { set { mEndDate = value; } get { return mEndDate; } }
        public Enums.RecurrenceType Type { set { mType = value; } get { return mType; } }
        public int OffsetTypeProperty { set { mOffsetType = (Enums.OffsetType)value; } get { return (int)mOffsetType; } }
        public int Interval { set { mInterval = value; } get { return mInterval; } }
        public int Offset { set { mOffset = value; } get { return mOffset; } }
        /// <summary>
        /// The property is zero-based but the field is stored one-based, because it feeds new
        /// DateTime as a month number. Setting 0 (January) stores 1; the stored value is what gets
        /// saved to the database.
        /// </summary>
        public int Month { set { mMonth = (value + 1); } get { return (mMonth-1); } }
        public int DayOfWeek 
        { 
            set  
            { 
                // Setting a single day clears every checkbox and ticks only that day. value must
                // be 0 to 6, or the array index throws.
                mDayOfWeek = (Enums.DayType)value;
                for(int i=0; i<7; i++)
                {
                    mDaysOfWeek[i] = false;
                }
                mDaysOfWeek[value] = true;
            } 
            get 
            { 
                return (int)mDayOfWeek; 
            } 
        }
        public bool SundayChecked { set { mDaysOfWeek[0] = value; } get { return mDaysOfWeek[0]; } }
        public bool MondayChecked { set { mDaysOfWeek[1] = value; } get { return mDaysOfWeek[1]; } }
        public bool TuesdayChecked { set { mDaysOfWeek[2] = value; } get { return mDaysOfWeek[2]; } }
        public bool WednesdayChecked { set { mDaysOfWeek[3] = value; } get { return mDaysOfWeek[3]; } }
        public bool ThursdayChecked { set { mDaysOfWeek[4] = value; } get { return mDaysOfWeek[4]; } }
        public bool FridayChecked { set { mDaysOfWeek[5] = value; } get { return mDaysOfWeek[5]; } }
        public bool SaturdayChecked { set { mDaysOfWeek[6] = value; } get { return mDaysOfWeek[6]; } }
        public bool Fixed { set { mFixed = value; } get { return mFixed; } }        
        /// <summary>
        /// The inverse view of Fixed, for binding a second option to the same flag.
        /// </summary>
        public bool NotFixed { set { mFixed = !value; } get { return !mFixed; } } 

        #endregion        

        #region Constructors
        public SdlRecurrence(int taskID)
        {
            mTaskID = taskID;
        }

        public SdlRecurrence(int taskID, int recurrenceID)
        {
            mTaskID = taskID;
            mRecurrenceID = recurrenceID;
        }

        public SdlRecurrence()
        {
        }


	    #endregion

        #region Public Methods
        /// <summary>
        /// Updates the row when RecurrenceID is set. Otherwise it takes a new id from the sequence
        /// and inserts. The id is kept on the object even if the insert then fails.
        /// </summary>
        public bool Save()
        {
            bool _ret = false;
            SqlConnection _dbCon = Utils.newConnection();

            try
            {
                _dbCon.Open();

                if( mRecurrenceID >= 0 )
                {
                    SqlCommand comm = new SqlCommand("UPDATE SdTaskRecurrences SET " +
                        "StartDate = @StartDate, " +
                        "EndDate = @EndDate, " +
                        "[Type] = @Type, " +
                        "[OffsetType] = @OffsetType, " +
                        "[Fixed] = @Fixed, " +
                        "[IntervalLength] = @IntervalLength, " +
                        "[Offset] = @Offset, " +
                        "[SelectedMonth] = @SelectedMonth, " +
                        "[DayOfWeek] = @DayOfWeek, " +
                        "[MondayChecked] = @MondayChecked, " +
                        "[TuesdayChecked] = @TuesdayChecked, " +
                        "[WednesdayChecked] = @WednesdayChecked, " +
                        "[ThursdayChecked] = @ThursdayChecked, " +
                        "[FridayChecked] = @FridayChecked, " +
                        "[SaturdayChecked] = @SaturdayChecked, " +
                        "[SundayChecked] = @SundayChecked, " +
                        "TaskID = @TaskID, " +
                        "RecurrenceID = @RecurrenceID " +
                        " WHERE  RecurrenceID = " + mRecurrenceID.ToString(), _dbCon);
                    comm.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = mStartDate;
                    comm.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = mEndDate;
                    comm.Parameters.Add("@Type", SqlDbType.Int).Value = (int)mType;
                    comm.Parameters.Add("@OffsetType", SqlDbType.Int).Value = (int)mOffsetType;
                    comm.Parameters.Add("@Fixed", SqlDbType.Bit).Value = mFixed;
                    comm.Parameters.Add("@IntervalLength", SqlDbType.Int).Value = mInterval;
                    comm.Parameters.Add("@Offset", SqlDbType.Int).Value = mOffset;
                    comm.Parameters.Add("@SelectedMonth", SqlDbType.Int).Value = mMonth;
                    comm.Parameters.Add("@DayOfWeek", SqlDbType.Int).Value = (int)mDayOfWeek;
                    comm.Parameters.Add("@MondayChecked", SqlDbType.Bit).Value = mDaysOfWeek[1];
                    comm.Parameters.Add("@TuesdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[2];
                    comm.Parameters.Add("@WednesdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[3];
                    comm.Parameters.Add("@ThursdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[4];
                    comm.Parameters.Add("@FridayChecked", SqlDbType.Bit).Value = mDaysOfWeek[5];
                    comm.Parameters.Add("@SaturdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[6];
                    // Sunday is stored from index 0 to match the array layout; the other days use
                    // 1 to 6.
                    comm.Parameters.Add("@SundayChecked", SqlDbType.Bit).Value = mDaysOfWeek[0];
                    comm.Parameters.Add("@TaskID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mTaskID);
                    comm.Parameters.Add("@RecurrenceID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mRecurrenceID);
                    _ret = (comm.ExecuteNonQuery() > 0);
                }
                else
                {
                    // The assignment stores the new id before the insert. A negative sequence
                    // value skips the insert and makes Save return false.
                    if ((mRecurrenceID = GarletorSequence.GetNextValue("SdTaskRecurrences")) >= 0)
                    {
                        SqlCommand comm = new SqlCommand("INSERT INTO SdTaskRecurrences " +
                            "(StartDate, EndDate, [Type], [OffsetType], [Fixed], [IntervalLength], [Offset], [SelectedMonth], [DayOfWeek], " +
                            "[MondayChecked],[TuesdayChecked],[WednesdayChecked],[ThursdayChecked],[FridayChecked],[SaturdayChecked],[SundayChecked]," +
                            "TaskID, RecurrenceID) " +
                            " VALUES (@StartDate,@EndDate,@Type,@OffsetType,@Fixed,@IntervalLength,@Offset,@SelectedMonth,@DayOfWeek,@MondayChecked,@TuesdayChecked,@WednesdayChecked,@ThursdayChecked,@FridayChecked,@SaturdayChecked,@SundayChecked,@TaskID,@RecurrenceID)", _dbCon);
                        comm.Parameters.Add("@StartDate", SqlDbType.DateTime).Value = mStartDate;
                        comm.Parameters.Add("@EndDate", SqlDbType.DateTime).Value = mEndDate;
                        comm.Parameters.Add("@Type", SqlDbType.Int).Value = (int)mType;
                        comm.Parameters.Add("@OffsetType", SqlDbType.Int).Value = (int)mOffsetType;
                        comm.Parameters.Add("@Fixed", SqlDbType.Bit).Value = mFixed;
                        comm.Parameters.Add("@IntervalLength", SqlDbType.Int).Value = mInterval;
                        comm.Parameters.Add("@Offset", SqlDbType.Int).Value = mOffset;
                        comm.Parameters.Add("@SelectedMonth", SqlDbType.Int).Value = mMonth;
                        comm.Parameters.Add("@DayOfWeek", SqlDbType.Int).Value = (int)mDayOfWeek;
                        comm.Parameters.Add("@MondayChecked", SqlDbType.Bit).Value = mDaysOfWeek[1];
                        comm.Parameters.Add("@TuesdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[2];
                        comm.Parameters.Add("@WednesdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[3];
                        comm.Parameters.Add("@ThursdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[4];
                        comm.Parameters.Add("@FridayChecked", SqlDbType.Bit).Value = mDaysOfWeek[5];
                        comm.Parameters.Add("@SaturdayChecked", SqlDbType.Bit).Value = mDaysOfWeek[6];
                        comm.Parameters.Add("@SundayChecked", SqlDbType.Bit).Value = mDaysOfWeek[0];
                        comm.Parameters.Add("@TaskID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mTaskID);
                        comm.Parameters.Add("@RecurrenceID", SqlDbType.Int).Value = Utils.SQLSetIdParm(mRecurrenceID);
                        _ret = (comm.ExecuteNonQuery() > 0);
                    }
                }
                _dbCon.Close();
            }
            catch (Exception exp)
            {
                _dbCon.Close();
                throw new Exception("Could not save Task Recurrence",exp);
            }
            return _ret;
        }

        /// <summary>
        /// Fills the fields from the stored row. Returns false without a database call when there
        /// is no id, and also when no row matches. A NULL column falls back to the same default the
        /// field starts with.
        /// </summary>
        public bool Load()
        {
            bool _ret = false;
            SqlConnection _dbCon = Utils.newConnection();

            if (mRecurrenceID >= 0)
            {
                try
                {
                    string _SQL = "SELECT StartDate, EndDate, [Type], [OffsetType], [Fixed], [IntervalLength], [Offset], [SelectedMonth], [DayOfWeek], " +
                         "[MondayChecked],[TuesdayChecked],[WednesdayChecked],[ThursdayChecked],[FridayChecked],[SaturdayChecked],[SundayChecked]," + 
                         "TaskID, RecurrenceID " +
                         " FROM SdTaskRecurrences" +
                         " WHERE RecurrenceID = " + mRecurrenceID.ToString();

                    _dbCon.Open();
                    SqlCommand _Comm = new SqlCommand(_SQL, _dbCon);
                    SqlDataReader _dr = _Comm.ExecuteReader();

                    if (_dr.Read())
                    {
                        mStartDate = (_dr.IsDBNull(0) ? DateTime.Now : _dr.GetDateTime(0));
                        mEndDate = (_dr.IsDBNull(1) ? DateTime.Now : _dr.GetDateTime(1));
                        mType = (Enums.RecurrenceType)(_dr.IsDBNull(2) ? 1 : _dr.GetInt32(2));
                        mOffsetType = (Enums.OffsetType)(_dr.IsDBNull(3) ? 0 : _dr.GetInt32(3));
                        mFixed = (_dr.IsDBNull(4) ? false : _dr.GetBoolean(4));
                        mInterval = (_dr.IsDBNull(5) ? 1 : _dr.GetInt32(5));
                        mOffset = (_dr.IsDBNull(6) ? 1 : _dr.GetInt32(6));
                        mMonth = (_dr.IsDBNull(7) ? 1 : _dr.GetInt32(7));
                        mDayOfWeek = (Enums.DayType)(_dr.IsDBNull(8) ? 1 : _dr.GetInt32(8));

                        mDaysOfWeek[1] = (_dr.IsDBNull(9) ? false : _dr.GetBoolean(9));
                        mDaysOfWeek[2] = (_dr.IsDBNull(10) ? false : _dr.GetBoolean(10));
                        mDaysOfWeek[3] = (_dr.IsDBNull(11) ? false : _dr.GetBoolean(11));
                        mDaysOfWeek[4] = (_dr.IsDBNull(12) ? false : _dr.GetBoolean(12));
                        mDaysOfWeek[5] = (_dr.IsDBNull(13) ? false : _dr.GetBoolean(13));
                        mDaysOfWeek[6] = (_dr.IsDBNull(14) ? false : _dr.GetBoolean(14));
                        mDaysOfWeek[0] = (_dr.IsDBNull(15) ? false : _dr.GetBoolean(15));

                        // A NULL TaskID or RecurrenceID keeps the value the object already holds.
                        mTaskID           = (_dr.IsDBNull(16) ? mTaskID : Utils.SQLGetId(_dr, 16));
                        mRecurrenceID     = (_dr.IsDBNull(17) ? mRecurrenceID : Utils.SQLGetId(_dr, 17));

                        _ret = true;
                    }
                    _dr.Close();
                    _dbCon.Close();

                }
                catch (Exception exp)
                {
                    _dbCon.Close();
                    throw new Exception("Could not Load Task Recurrence", exp);    
                }
            }

            return _ret;
        }

        /// <summary>
        /// Removes the stored row. With no id it only opens and closes the connection and returns
        /// false.
        /// </summary>
        public bool Delete()
        {
            bool _ret = false;
            SqlConnection _dbCon = Utils.newConnection();

            try
            {
                _dbCon.Open();

                if (mRecurrenceID >= 0)
                {
                    _ret = (new SqlCommand("DELETE FROM  SdTaskRecurrences WHERE RecurrenceID = " + mRecurrenceID.ToString(), _dbCon).ExecuteNonQuery() > 0);
                }

                _dbCon.Close();
            }
            catch (Exception exp)
            {
                _dbCon.Close();
                throw new Exception("Could not Delete Task Recurrence", exp);
            }
            return _ret;
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Returns the first day (date) of the month following the month of the datetime that is provided
        /// </summary>
        /// <param name="date">The Date for the month in question</param>
        /// <returns>The first day of the next month for the date provided</returns>
        private DateTime firstDayOfNextMonth(DateTime date)
        {
            // Moves past the remaining days of the month. On 30 Jan: 31 - 30 + 1 = 2 days, giving
            // 1 Feb. The time of day is kept.
            return date.AddDays( DateTime.DaysInMonth(date.Year,date.Month)-date.Day + 1 );
        }

        /// <summary>
        /// Returns the first day (date) of the month for the datetime that is provided
        /// </summary>
        /// <param name="date">The Date for the month in question</param>
        /// <returns>The first day of the month for the date provided</returns>
        private DateTime firstDayOfMonth(DateTime date)
        {    
            return new DateTime(date.Year,date.Month,1);
        } // end function firstDayOfMonth

        /// <summary>
        /// Returns the last day (date) of the month for the datetime that is provided,
        /// taking leap years into account
        /// </summary>
        /// <param name="date">The Date for the month in question</param>
        /// <returns>The last day of the month for the date provided</returns>
        private DateTime lastDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        } // end function lastDayOfMonth

        /// <summary>
        /// Returns the first day (date) of the week for the datetime that is provide
        /// </summary>
        /// <param name="date">The Date for the day in the week in question</param>
        /// <returns>The first day of the week for the date provided</returns>
        private DateTime firstDayOfWeek(DateTime date)
        {    
            // the week starts on Sunday to simply take the date and subtract
            // the current day of the week, which will always be 0 for Sunday
            // and to take a date and subtract 0 will always give you the same date
            return date.AddDays(-((int)date.DayOfWeek));
        } // end function firstDayOfWeek

  
        /// <summary>
        /// Searches forward from tmp, which should be the 1st of a month, for the Nth ticked
        /// weekday, with N taken from the offset type. For Last it searches backward from the
        /// month's last day. Each search step gives up after 7 days, so with no day ticked it
        /// returns where it stopped. The cases fall through: Forth runs one search and one step,
        /// then continues as Third, then Second, then First.
        /// </summary>
        private DateTime findDayInMonth(DateTime tmp)
        {
            switch (mOffsetType)
            {
                case Enums.OffsetType.Last:
                    {
                        tmp = lastDayOfMonth(tmp);

                        int count = 0;
                        while ((count < 7) && (mDaysOfWeek[(int)tmp.DayOfWeek] == false))
                        {
                            count++;
                            tmp = tmp.AddDays(-1);
                        }
                        break;
                    }
                case Enums.OffsetType.Forth:
                    {

                        // look for forth monday
                        for (int i = 0; (i < 7) && (mDaysOfWeek[(int)tmp.DayOfWeek] == false); i++, tmp = tmp.AddDays(1)) ;
                        // tmp points to the first monday at the moment so add 1 to it so that 
                        // the next for loop will find the NEXT first monday
                        tmp = tmp.AddDays(1);
                        goto case Enums.OffsetType.Third;
                    }
                case Enums.OffsetType.Third:
                    {
                        // look for third monday
                        for (int i = 0; (i < 7) && (mDaysOfWeek[(int)tmp.DayOfWeek] == false); i++, tmp = tmp.AddDays(1)) ;
                        tmp = tmp.AddDays(1);
                        goto case Enums.OffsetType.Second;

                    }
                case Enums.OffsetType.Second:
                    {
                        // look for second monday
                        for (int i = 0; (i < 7) && (mDaysOfWeek[(int)tmp.DayOfWeek] == false); i++, tmp = tmp.AddDays(1)) ;
                        tmp = tmp.AddDays(1);
                        goto case Enums.OffsetType.First;
                    }
                case Enums.OffsetType.First:
                    {
                        // look for first monday
                        for (int i = 0; (i < 7) && (mDaysOfWeek[(int)tmp.DayOfWeek] == false); i++, tmp = tmp.AddDays(1)) ;
                        break;
                    }
                default:
                    {
                        goto case Enums.OffsetType.None;
                    }
                case Enums.OffsetType.None:
                    {
                        break;
                    }
            } // end OFFSETTYPE switch {end of first for loop}
            return tmp;
        } // end function findDayInMonth

        #endregion

        #region Public Recurrence Methods

        /// <summary>
        /// Sets firstOccurrence to the first date on or after fromDate that fits the rule. Returns
        /// false when none is found or the date falls after EndDate.
        /// </summary>
        public bool findFirstRecurrence(DateTime fromDate, out DateTime firstOccurrence)
        {
            DateTime tmp = fromDate;

            switch (mType)
            {
                    // if the type is daily then the first occurrence will always be the input date
                case Enums.RecurrenceType.Daily:
                    firstOccurrence = fromDate;
                    return true;

                    // if the recurrence is weekly then simple find the first
                    // occurrence of the selected day of the week
                case Enums.RecurrenceType.Weekly:
                    int count = 0;

                    // Looks at most 7 days ahead for a ticked weekday. If none is ticked, count
                    // reaches 7 and the method returns false.
                    while ((count < 7) && (mDaysOfWeek[(int)tmp.DayOfWeek] == false))
                    {
                        count++;
                        tmp = tmp.AddDays(1);
                    }

                    firstOccurrence = tmp;
                    return ((count < 7) && (firstOccurrence <= mEndDate));

                    // if the recurrence type is yearly 
                case Enums.RecurrenceType.Yearly:
                    // we need to do only one simple thing to get the into
                    // the same structure as for monthly recurrences, we need
                    // to find the correct month and set the day part of the
                    // date to 01
                    if (fromDate.Month > mMonth)
                    {
                        // then the date is for next year
                        tmp = new DateTime(fromDate.Year + 1, mMonth, 1);
                    }
                    else
                    {
                        // otherwise it is for this year
                        tmp = new DateTime(fromDate.Year, mMonth, 1);
                        if ((fromDate.Month == mMonth) && (mFixed ? (fromDate.Day > mOffset) : (findDayInMonth(tmp) < fromDate)))
                        {
                            // the day has already passed this year
                            tmp = new DateTime(fromDate.Year + 1, mMonth, 1);
                        }
                    }

                    goto case Enums.RecurrenceType.Monthly;
                    // if the recurrence is monthly then we need to take more steps
                    // there are two possibilities, the fixed monthly occurrence
                    // in this case, we will have a specific day of the month
                    // for example: 1st of every month (date is 1 or 25)
                    // the second possibility is to have a recurrence like every
                    // second tuesday of every month
                case Enums.RecurrenceType.Monthly:
                    // find the fixed date in the month
                    if (mFixed)
                    {
                        // if the day of the input date is larger than the fixed day
                        // then the next fixed occurrence will be next month
                        if (tmp.Day > mOffset)
                        {
                            firstOccurrence = firstDayOfNextMonth(tmp).AddDays(mOffset - 1);
                        }
                        else
                        {
                            // otherwise the fixed day can be found for this month
                            firstOccurrence = firstDayOfMonth(tmp).AddDays(mOffset - 1);
                        }
                        return (firstOccurrence <= mEndDate);
                    }
                    else
                    {
                        // we want the 1st day of the month to start searching
                        // from that point
                        tmp = firstDayOfMonth(tmp);


                        // we want to do two iterations for the first occurrence
                        // for example if it is the second tuesday of the month
                        // we want to find the second tuesday of this month and if that
                        // is < inputdate/day of month then we want to find the second
                        // tuesday of the next month
                        for (int j = 0; j < 2; j++)
                        {
                            tmp = findDayInMonth(tmp);
                            if (tmp < fromDate)
                            {
                                tmp = this.firstDayOfNextMonth(tmp);
                                // start of by simple moving the daypointer to
                                // the next month
                            }
                            else
                            {
                                // return the firstly found day
                                firstOccurrence = tmp;
                                return (firstOccurrence <= mEndDate);
                            }
                        }
                    }
                    break;
                // If both passes fail, or the type is not known, firstOccurrence falls back to
                // fromDate and the method returns false.
                default:   // should never get here
                    break;
            }
            firstOccurrence = fromDate;
            return false;
        } // end function findFirstRecurrence

        /// <summary>
        /// Sets next to the run after last. Returns false when that run falls after EndDate or
        /// cannot be found, and next then stays at last in the cases that do not reach an
        /// assignment.
        /// </summary>
        public bool getNextRecurrence(DateTime last, out DateTime next)
        {
            DateTime tmp = last;

            next = last;

            switch (mType)
            {
                    // Increase the occurrence by x number of days
                case Enums.RecurrenceType.Daily:
                    // Daily without Fixed steps forward mInterval days. Daily with Fixed moves to
                    // the next ticked weekday, searching 7 days ahead; if none is ticked, next
                    // stays at last.
                    if (!Fixed)
                    {
                        next = last.AddDays(mInterval);
                    }
                    else
                    {
                        //Increase the occurrence to next checked week day

                        tmp = tmp.AddDays(1);

                        for (int i = 0; i < 7; i++)
                        {
                            if (mDaysOfWeek[(int)tmp.DayOfWeek] == true)
                            {
                                next = tmp;
                                break;
                            }
                            tmp = tmp.AddDays(1);
                        }
                    }
                    return (next <= mEndDate);

                    // if the recurrence is weekly then find the next
                    // occurrence of the day
                case Enums.RecurrenceType.Weekly:
                    // move it to the next day
                    tmp = tmp.AddDays(1);

                    // First checks the remaining days of last's week, up to Saturday. Only when
                    // none is ticked does it jump mInterval weeks from that week's Sunday.
                    // Example: last is Wed, Mon is ticked, interval 2: the run lands on the Monday
                    // two weeks later.
                    for (int i = (int)last.DayOfWeek + 1; i <= (int)System.DayOfWeek.Saturday; i++)
                    {
                        if (mDaysOfWeek[i] == true)
                        {
                            next = tmp;
                            return (next <= mEndDate);
                        }
                        tmp = tmp.AddDays(1);
                    }

                    // otherwise start at the beginning of the week
                    // for the next interval
                    tmp = this.firstDayOfWeek(last);

                    tmp = tmp.AddDays(7 * mInterval);
                    for (int i = 0; i < 7; i++)
                    {
                        if (mDaysOfWeek[i] == true)
                        {
                            next = tmp;
                            return (next <= mEndDate);
                        }
                        tmp = tmp.AddDays(1);
                    }

                    return false;

                    // if the recurrence is monthly then we need to take more steps
                    // there are two possibilities, the fixed monthly occurrence
                    // in this case, we will have a specific day of the month
                    // for example: 1st of every month (date is 1 or 25)
                    // the second possibility is to have a recurrence like every
                    // second tuesday of every month
                case Enums.RecurrenceType.Monthly:
                    if (mFixed)
                    {
                        // AddMonths clamps to the month's end, so the 31st becomes the 28th or
                        // 30th. The day is then set back to the fixed day where the month allows.
                        next = last.AddMonths(mInterval);
                        next = next.AddDays(Math.Min(mOffset, DateTime.DaysInMonth(next.Year, next.Month)) - next.Day);
                        return (next <= mEndDate);
                    }
                    else
                    {
                        tmp = firstDayOfMonth(last);
                        tmp = tmp.AddMonths(mInterval);
                        next = findDayInMonth(tmp);
                        return (next <= mEndDate);
                    } // end if fixed's else case
                    
                case Enums.RecurrenceType.Yearly:
                    if (mFixed)
                    {
                        next = last.AddYears(1);
                        return (next <= mEndDate);
                    }
                    else
                    {
                        // Yearly always advances exactly one year; mInterval does not apply.
                        tmp = firstDayOfMonth(last.AddYears(1));
                        next = findDayInMonth(tmp);
                        return (next <= mEndDate);
                    }
                default:
                    // should never get here!
                    break;
            } // end switch
            return false;
        } // end function getNextRecurrence

        #endregion
    }
}
