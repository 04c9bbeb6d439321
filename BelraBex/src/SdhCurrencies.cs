/*
 * Keeps a list of currencies in SdlCache.Currencies, filled from the SdlCurrencies table by
 * LoadAll and refreshed by Reload, with static lookups that scan that list by CurrencyID.
 * SdhCurrency carries one row: its Save inserts with a new sequence id or updates, patches the
 * cached list through AddCurrency or ResetCurrency, then replaces the cache with a fresh LoadAll,
 * while Delete removes the row and reloads. SdhCustomRate holds a grid of rate amounts plus a list
 * of extra product rates, read from SdCustomRates and SdCustomProductRates and written back by an
 * update or insert followed by rewriting all product rows. Its static delete helpers first null
 * out references from quotes or reservations, then remove the product rows and finally the rate
 * row. Every method that touches the database opens its own connection, closes it on both the
 * normal and the error path, and wraps any failure in a new Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Static helpers over the shared SdlCache.Currencies list; the instance constructor does
    /// nothing, so nothing here depends on an instance.
    /// </summary>
    public class SdhCurrencies
    {
        public SdhCurrencies()
        {
        }

        /// <summary>
        /// Returns true whenever LoadAll comes back, including with an empty list; if LoadAll
        /// throws, the exception propagates and the cache stays null.
        /// </summary>
        public static bool Reload()
        {
            // Clearing first means a failed load leaves no cache, so every lookup below then falls
            // back to its default result instead of returning old entries.
            SdlCache.Currencies = null;
            SdlCache.Currencies = LoadAll();
            if (SdlCache.Currencies != null) { return true; }
            else { return false; }
        }

        /// <summary>
        /// Linear scan returning the cached object itself, not a copy, so changing the result
        /// changes the cache. Returns null when the cache is unset, the id is zero or negative, or
        /// no entry matches.
        /// </summary>
        public static SdhCurrency GetCurrency(int currID)
        {
            if (SdlCache.Currencies != null && currID > 0)
            {
                foreach (SdhCurrency dsh in SdlCache.Currencies)
                {
                    if (currID == dsh.CurrencyID) { return dsh; }
                }
            }
            return null;
        }

        /// <summary>
        /// Swaps the first cached entry whose id matches for the given object and returns true;
        /// returns false when the cache is unset, the id is not positive, or no entry matches. A
        /// null argument throws once the cache is set.
        /// </summary>
        public static bool ResetCurrency(SdhCurrency currency)
        {
            if (SdlCache.Currencies != null && currency.CurrencyID > 0)
            {
                for (int i = 0; i < SdlCache.Currencies.Count; i++)
                {
                    if (SdlCache.Currencies[i].CurrencyID == currency.CurrencyID) 
                    {
                        SdlCache.Currencies[i] = currency;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Always returns true and never checks for duplicates, so adding an id already cached
        /// leaves two entries with that id. With an existing cache, the list is copied into an
        /// array one slot longer and turned back into a new List. For example, three entries give
        /// an array of four with the new currency at index 3. Code holding the old list object does
        /// not see the addition.
        /// </summary>
        public static bool AddCurrency(SdhCurrency pCurrency)
        {
            if (SdlCache.Currencies == null)
            {
                SdlCache.Currencies = new List<SdhCurrency>(1);
                SdlCache.Currencies.Add(pCurrency);
            }
            else 
            {
                SdhCurrency[] arrNew = new SdhCurrency[SdlCache.Currencies.Count + 1];
                Array.Copy(SdlCache.Currencies.ToArray(), arrNew, SdlCache.Currencies.Count);
                arrNew[SdlCache.Currencies.Count]=pCurrency;

                SdlCache.Currencies = arrNew.ToList<SdhCurrency>();
            }
            return true;
        }

        /// <summary>
        /// Same scan as GetCurrency; an unknown id, a non-positive id or an unset cache all give an
        /// empty string.
        /// </summary>
        public static string GetCurrencyName(int currID)
        {
            if (SdlCache.Currencies != null && currID > 0)
            {
                foreach (SdhCurrency dsh in SdlCache.Currencies)
                {
                    if (currID == dsh.CurrencyID) { return dsh.Name; }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns 0 for an unset cache, a non-positive id or an unknown id, which callers cannot
        /// tell apart from a stored rate of 0.
        /// </summary>
        public static decimal GetExchangeRate(int currID)
        {
            if (SdlCache.Currencies != null && currID > 0)
            {
                foreach (SdhCurrency dsh in SdlCache.Currencies)
                {
                    if (currID == dsh.CurrencyID) { return dsh.ExchangeRate; }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same scan as GetCurrencyName; the fallback is an empty string.
        /// </summary>
        public static string GetCurrencySymbol(int currID)
        {
            if (SdlCache.Currencies != null && currID > 0)
            {
                foreach (SdhCurrency dsh in SdlCache.Currencies)
                {
                    if (currID == dsh.CurrencyID) { return dsh.Symbol; }
                }
            }
            return "";
        }

        /// <summary>
        /// Reads every row, ordered by Name, into new SdhCurrency objects and returns them without
        /// touching the cache, so callers must assign the result. It returns an empty list for an
        /// empty table and otherwise returns a list or throws. Name and Symbol use GetString, which
        /// throws on a NULL column, and that error arrives wrapped by the catch below.
        /// </summary>
        public static List<SdhCurrency> LoadAll()
        {
            SqlDataReader pReader;

            SqlConnection pConn = Utils.newConnection();
            List<SdhCurrency> returnlist = new List<SdhCurrency>();

            try
            {
                string sqlQuery = "SELECT CurrencyID,Name,Symbol,ExchangeRate "
                            + "FROM SdlCurrencies "
                            + "ORDER BY Name";
                SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
                pConn.Open();
                pReader = pCmd.ExecuteReader();

                while (pReader.Read())
                {
                    SdhCurrency aCurrency = new SdhCurrency();

                    aCurrency.CurrencyID = Utils.SQLGetId(pReader, 0);
                    aCurrency.Name = pReader.GetString(1);
                    aCurrency.Symbol = pReader.GetString(2);
                    aCurrency.ExchangeRate=pReader.GetDecimal(3);

                    returnlist.Add(aCurrency);
                }
                pReader.Close();
                pConn.Close();

            }
            catch (Exception exc)
            {
                pConn.Close();
                // The wrapper keeps the inner message and attaches the original exception, so
                // callers see the same text with the full cause.
                throw new Exception(exc.Message, exc);
            }
            return returnlist;
        }
    }
		
		/// <summary>
		/// One currency row. CurrencyID starts at -1, which Save reads as "not yet stored".
		/// </summary>
		public class SdhCurrency
    {
        /// <summary>
        /// The -1 marker chooses between insert and update in Save and makes Delete refuse to run.
        /// </summary>
        private int mCurrencyID = -1;
        private string mName = "";
        private string mSymbol = "";
        private decimal mExchangeRate;

        public int CurrencyID { get { return mCurrencyID; } set { mCurrencyID = value; } }
        public string Name { get { return mName; } set { mName = value; } }
        public string Symbol { get { return mSymbol; } set { mSymbol = value; } }
        public decimal ExchangeRate { get { return mExchangeRate; } set { mExchangeRate = value; } }

		public SdhCurrency()
		{
		}


        /// <summary>
        /// Chooses insert or update from the -1 marker, treats exactly one affected row as success,
        /// patches the cache on success, and then rebuilds the cache from the table in every case
        /// that did not throw. Exchange rates are written with the invariant culture, so 1.25 is
        /// sent as 1.25 and never as 1,25, whatever the machine locale.
        /// </summary>
        public bool Save()
        {
            bool success = false;
            bool isNew = false;
            string sqlQuery;

            SqlConnection pConn = Utils.newConnection();
            if (mCurrencyID == -1)
            {
                // The id is drawn from the sequence and stored before the insert runs, so it stays
                // on the object even if the insert fails, and the next Save then takes the update
                // path.
                mCurrencyID = SdlSequence.GetNextValue("SdlCurrencies");
                isNew = true;
                sqlQuery = "INSERT INTO SdlCurrencies (CurrencyID,Name,Symbol,ExchangeRate) "
                    + "VALUES (" + Utils.SQLSetIdStr(mCurrencyID) + "," + Tables.SQLString("SdlCurrencies", "Name", mName, false)
                    + "," + Tables.SQLString("SdlCurrencies", "Description", mSymbol, false)
                    + "," + mExchangeRate.ToString(System.Globalization.CultureInfo.InvariantCulture) +" )";
            }
            else
            {
                sqlQuery = "UPDATE SdlCurrencies "
                    + "SET Name=" + Utils.SQLString(mName,false)
                    + ",Symbol=" + Utils.SQLString(mSymbol,false)
                    + ",ExchangeRate=" + mExchangeRate.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " WHERE CurrencyID=" + Utils.SQLSetIdStr(mCurrencyID);
            }

            try
            {
                pConn.Open();
                SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
                // Exactly one affected row counts as success. An update that matches no row
                // returns false without throwing.
                success = (pCmd.ExecuteNonQuery() == 1);

                pConn.Close();
                if (success)
                {
                    // New objects are appended and updated ones replace their cached entry, so the
                    // cache matches the table before the full reload.
                    if (isNew) { SdhCurrencies.AddCurrency(this); }
                    else { SdhCurrencies.ResetCurrency(this); }
                }
                // Runs whether or not success is true, so the cache is rebuilt from the table
                // after every Save that did not throw.
                SdlCache.Currencies = SdhCurrencies.LoadAll();
            }
            catch (Exception pErr)
            {
                pConn.Close();
                throw new Exception("Could not save CurrencyID=" + mCurrencyID.ToString(),pErr);
            }
            return success;
        }


        /// <summary>
        /// Only a stored currency with a positive id is deleted; an unsaved object returns false
        /// without touching the database. It returns true whenever the statement runs, even if no
        /// row matched, and reloads the cache afterwards. The object keeps its id.
        /// </summary>
        public bool Delete()
        {
            
            if (mCurrencyID > 0)
            {
                SqlConnection pConn = Utils.newConnection();
                try
                {
                    pConn.Open();

                    string sqlQuery = "DELETE FROM SdlCurrencies WHERE CurrencyID=" + this.mCurrencyID.ToString();
                    SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
                    pCmd.ExecuteNonQuery();

                    pConn.Close();
                    SdhCurrencies.Reload();
                }
                catch (Exception pErr)
                {
                    pConn.Close();
                    throw new Exception("Could not delete Currency", pErr);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
		}


/// <summary>
/// A custom rate: a rate type, package flag and name, a quantity, amounts in the Adult, Child, Unit
/// and pp fields, and a list of extra product rates stored in a separate table keyed by
/// CustomRateID.
/// </summary>
public class SdhCustomRate
{
    private int mCustomRateID;
    private short mRateType;
    private bool mIsPackage;
    private string mPackageName;
    private int mQuantity;
    private decimal mAdult1;
    private decimal mAdult2;
    private decimal mAdult3;
    private decimal mAdult4;
    private decimal mAdult5;
    private decimal mAdult6;
    private decimal mAdult7;
    private decimal mAdult8;
    private decimal mAdult9p;
    private decimal mChild1;
    private decimal mChild2;
    private decimal mChild3;
    private decimal mUnit;
    private decimal mAdultpp;
    private decimal mChild1pp;
    private decimal mChild2pp;
    private decimal mChild3pp;
    /// <summary>
    /// Holds ExtraProduct values, which are structs (loadExtraProducts assigns fields to an
    /// unassigned local), so the list stores copies and editing an element needs reassignment.
    /// </summary>
    private List<Structs.ExtraProduct> mExtraProducts;

    public int CustomRateID { get { return mCustomRateID; } set { mCustomRateID = value; } }
    public short RateType { get { return mRateType; } set { mRateType = value; } }
    public bool IsPackage { get { return mIsPackage; } set { mIsPackage = value; } }
    public string PackageName { get { return mPackageName; } set { mPackageName = value; } }
    public int Quantity { get { return mQuantity; } set { mQuantity = value; } }
    public decimal Adult1 { get { return mAdult1; } set { mAdult1 = value; } }
    public decimal Adult2 { get { return mAdult2; } set { mAdult2 = value; } }
    public decimal Adult3 { get { return mAdult3; } set { mAdult3 = value; } }
    public decimal Adult4 { get { return mAdult4; } set { mAdult4 = value; } }
    public decimal Adult5 { get { return mAdult5; } set { mAdult5 = value; } }
    public decimal Adult6 { get { return mAdult6; } set { mAdult6 = value; } }
    public decimal Adult7 { get { return mAdult7; } set { mAdult7 = value; } }
    public decimal Adult8 { get { return mAdult8; } set { mAdult8 = value; } }
    public decimal Adult9p { get { return mAdult9p; } set { mAdult9p = value; } }
    public decimal Child1 { get { return mChild1; } set { mChild1 = value; } }
    public decimal Child2 { get { return mChild2; } set { mChild2 = value; } }
    public decimal Child3 { get { return mChild3; } set { mChild3 = value; } }
    public decimal Unit { get { return mUnit; } set { mUnit = value; } }
    public decimal Adultpp { get { return mAdultpp; } set { mAdultpp = value; } }
    public decimal Child1pp { get { return mChild1pp; } set { mChild1pp = value; } }
    public decimal Child2pp { get { return mChild2pp; } set { mChild2pp = value; } }
    public decimal Child3pp { get { return mChild3pp; } set { mChild3pp = value; } }
    public List<Structs.ExtraProduct> ExtraProducts { get { return mExtraProducts; } set { mExtraProducts = value; } }

    /// <summary>
    /// A positive id loads from the database; zero or negative gives the defaults from initialise
    /// with id -1.
    /// </summary>
    public SdhCustomRate(int pCustomRateID)
    {
        if (pCustomRateID > 0) { Load(pCustomRateID); }
        else { initialise(); }
    }

    /// <summary>
    /// Leaves the CLR defaults: id 0, a null PackageName and a null ExtraProducts list. Save treats
    /// id 0 as new, and the product helpers accept the null list.
    /// </summary>
    public SdhCustomRate()
    {
    }

    /// <summary>
    /// Resets to the unsaved state: id -1, Sliding rate type, all amounts and the quantity 0, an
    /// empty name and an empty product list.
    /// </summary>
    private void initialise()
    {
        mCustomRateID = -1;
        mRateType = (short)Enums.RateTypeConsts.Sliding;
        mIsPackage = false;
        mPackageName = "";
        mQuantity = 0;
        mAdult1 = 0;
        mAdult2 = 0;
        mAdult3 = 0;
        mAdult4 = 0;
        mAdult5 = 0;
        mAdult6 = 0;
        mAdult7 = 0;
        mAdult8 = 0;
        mAdult9p = 0;
        mChild1 = 0;
        mChild2 = 0;
        mChild3 = 0;
        mUnit = 0;
        mAdultpp = 0;
        mChild1pp = 0;
        mChild2pp = 0;
        mChild3pp = 0;
        mExtraProducts = new List<Structs.ExtraProduct>();
    }

    /// <summary>
    /// A negative id resets to defaults and returns false without any query, while 0 is still
    /// queried. Returns true only when the rate row exists. When it does not, the fields are reset
    /// but the requested id is still assigned, and the product rows for that id are loaded anyway.
    /// </summary>
    public bool Load(int pCustomRateID)
    {
        bool success = false;
        SqlDataReader pReader;
        string sqlQuery;
        if (pCustomRateID < 0)
        {
            initialise();
            return success;
        }

        SqlConnection pConn = Utils.newConnection();
        sqlQuery = "SELECT RateType,IsPackage,Adult1,Adult2,Adult3,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p,Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,PackageName "
                 + "FROM SdCustomRates WHERE CustomRateID=@CustomRateID";
        try
        {
            pConn.Open();
            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.Parameters.Add("@CustomRateID", System.Data.SqlDbType.Int).Value = pCustomRateID;
            pReader = pCmd.ExecuteReader();

            if (pReader.Read())
            {
                // RateType is read as a byte and widened to short, and NULL falls back to Sliding.
                // For example, a stored 2 becomes (short)2.
                mRateType = (pReader.IsDBNull(0)) ? Convert.ToInt16(Enums.RateTypeConsts.Sliding) : Convert.ToInt16(pReader.GetByte(0));
                // No NULL fallback here; GetBoolean throws on NULL, and the error reaches the
                // caller as "Could not load the Rate".
                mIsPackage = pReader.GetBoolean(1);

                mAdult1 = Utils.SQLGetDecimal(pReader, 2);
                mAdult2 = Utils.SQLGetDecimal(pReader, 3);
                mAdult3 = Utils.SQLGetDecimal(pReader, 4);
                mAdult4 = Utils.SQLGetDecimal(pReader, 5);
                mAdult5 = Utils.SQLGetDecimal(pReader, 6);
                mAdult6 = Utils.SQLGetDecimal(pReader, 7);
                mAdult7 = Utils.SQLGetDecimal(pReader, 8);
                mAdult8 = Utils.SQLGetDecimal(pReader, 9);
                mAdult9p = Utils.SQLGetDecimal(pReader, 10);
                mChild1 = Utils.SQLGetDecimal(pReader, 11);
                mChild2 = Utils.SQLGetDecimal(pReader, 12);
                mChild3 = Utils.SQLGetDecimal(pReader, 13);
                mUnit = Utils.SQLGetDecimal(pReader, 14);
                mAdultpp = Utils.SQLGetDecimal(pReader, 15);
                mChild1pp = Utils.SQLGetDecimal(pReader, 16);
                mChild2pp = Utils.SQLGetDecimal(pReader, 17);
                mChild3pp = Utils.SQLGetDecimal(pReader, 18);
                // A NULL quantity becomes 0.
                mQuantity = pReader.IsDBNull(19) ? 0 : pReader.GetInt32(19);
                mPackageName = Utils.SQLGetString(pReader, 20);
                success = true;
            }
            else
            {
                initialise();
            }
            // Set after the if/else, so it also overrides the -1 that initialise wrote when no row
            // was found.
            mCustomRateID = pCustomRateID;

            pReader.Close();
            pConn.Close();

            // Runs after this connection is closed, on its own connection, using the id just
            // assigned.
            loadExtraProducts();
        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not load the Rate", pErr);
        }
        return success;
    }

    /// <summary>
    /// A positive id updates the existing row; 0 or -1 draws a new id and inserts. Success means at
    /// least one row was affected, and only then are the product rows rewritten.
    /// </summary>
    public bool Save()
    {
        bool success = false;
        string sqlQuery;

        SqlConnection pConn = Utils.newConnection();

        try
        {
            if (mCustomRateID > 0)
            {
                sqlQuery = "UPDATE SdCustomRates SET "
                + "RateType=" + mRateType.ToString()
                + ",IsPackage=" + Utils.SQLBoolean(mIsPackage)
                + ",Adult1=" + mAdult1.ToString()
                + ",Adult2=" + mAdult2.ToString()
                + ",Adult3=" + mAdult3.ToString()
                + ",Adult4=" + mAdult4.ToString()
                + ",Adult5=" + mAdult5.ToString()
                + ",Adult6=" + mAdult6.ToString()
                + ",Adult7=" + mAdult7.ToString()
                + ",Adult8=" + mAdult8.ToString()
                + ",Adult9p=" + mAdult9p.ToString()
                + ",Child1=" + mChild1.ToString()
                + ",Child2=" + mChild2.ToString()
                + ",Child3=" + mChild3.ToString()
                + ",Unit=" + mUnit.ToString()
                + ",Adultpp=" + mAdultpp.ToString()
                + ",Child1pp=" + mChild1pp.ToString()
                + ",Child2pp=" + mChild2pp.ToString()
                + ",Child3pp=" + mChild3pp.ToString()
                + ",Quantity=" + mQuantity.ToString()
                + ",PackageName=" + Utils.SQLString(mPackageName, true)
                + " WHERE CustomRateID=" + mCustomRateID.ToString();
            }
            else
            {
                // Stored on the object before the insert, so a failed insert still leaves the new
                // id, and a later Save issues an update.
                mCustomRateID = SdlSequence.GetNextValue("SdCustomRates");
                sqlQuery = "INSERT INTO SdCustomRates ( "
                + "RateType,IsPackage,"
                + "Adult1,Adult2,Adult3,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p,"
                + "Child1,Child2,Child3,"
                + "Unit,"
                + "Adultpp,Child1pp,Child2pp,Child3pp,"
                + "Quantity,PackageName,"
                + "CustomRateID"
                +") VALUES ("
                + Utils.SQLSetIdStr(mRateType) + "," + Utils.SQLBoolean(mIsPackage) + ","
                + mAdult1.ToString() + "," + mAdult2.ToString() + "," + mAdult3.ToString() + "," + mAdult4.ToString() + "," + mAdult5.ToString() + "," + mAdult6.ToString() + "," + mAdult7.ToString() + "," + mAdult8.ToString() + "," + mAdult9p.ToString() + ","
                + mChild1.ToString() + "," + mChild2.ToString() + "," + mChild3.ToString() + ","
                + mUnit.ToString() + ","
                + mAdultpp.ToString() + "," + mChild1pp.ToString() + "," + mChild2pp.ToString() + "," + mChild3pp.ToString() + ","
                + mQuantity.ToString() + "," + Utils.SQLString(mPackageName, true) + ","
                + Utils.SQLSetIdStr(mCustomRateID)
                + ")";
            }

            pConn.Open();
            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            // Any positive count counts as success here, unlike the exactly-one check in
            // SdhCurrency.Save.
            success = (pCmd.ExecuteNonQuery() > 0);
            pConn.Close();

            if(success)
            {
                // Product rows are written on a separate connection after the rate row, so a
                // failure there leaves the rate row saved and surfaces as "Could not save custom
                // rate" wrapping "Could not save Product Rate".
                saveExtraProducts();
            }
        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not save custom rate", pErr);
        }
        return success;
    }

    /// <summary>
    /// Replaces the product list with a new one on every call, so earlier in-memory edits are
    /// discarded. A rate with no product rows gets an empty list.
    /// </summary>
    private void loadExtraProducts()
    {
        mExtraProducts = new List<Structs.ExtraProduct>();
        // Reused for every row; because it is a struct, each Add stores a separate copy.
        Structs.ExtraProduct dsh;

        SqlDataReader pReader;
        string sqlQuery;

        SqlConnection pConn = Utils.newConnection();
        sqlQuery = "SELECT ProductID, Unit, ChildrenAmount, Selected"
                 + " FROM SdCustomProductRates WHERE CustomRateID=@CustomRateID";
        try
        {
            pConn.Open();
            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.Parameters.Add("@CustomRateID", System.Data.SqlDbType.Int).Value = mCustomRateID;
            pReader = pCmd.ExecuteReader();

            while (pReader.Read())
            {
                dsh.ProductID = Utils.SQLGetId(pReader, 0);
                dsh.Unit = Utils.SQLGetDecimal(pReader, 1);
                dsh.ChildrenAmount = Utils.SQLGetDecimal(pReader, 2);
                dsh.Selected = Utils.SQLGetBoolean(pReader, 3);

                mExtraProducts.Add(dsh);
            }

            pReader.Close();
            pConn.Close();

        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not load the Product Rate", pErr);
        }
    }

    /// <summary>
    /// Deletes every product row for this rate and inserts one row per list entry, each with a
    /// fresh sequence id. A null or empty list leaves no rows. For three products this means one
    /// delete, three sequence calls and three inserts on the same connection.
    /// </summary>
    private void saveExtraProducts()
    {
        int productRateID = 0;

        SqlConnection pConn = Utils.newConnection();
        try
        {
            pConn.Open();

            string sqlQuery = "DELETE FROM SdCustomProductRates WHERE CustomRateID = " + mCustomRateID.ToString();
            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.ExecuteNonQuery();

            if (mExtraProducts != null)
            {
                foreach (Structs.ExtraProduct dsh in mExtraProducts)
                {
                    // Old row ids are never reused; each save consumes a new id per product.
                    productRateID = SdlSequence.GetNextValue("SdCustomProductRates");

                    sqlQuery = "INSERT INTO SdCustomProductRates ( "
                            + "CustomProductRateID,CustomRateID,ProductID,Unit,ChildrenAmount,Selected"
                            + ") VALUES ("
                            + Utils.SQLSetIdStr(productRateID) + "," + Utils.SQLSetIdStr(mCustomRateID) + "," + Utils.SQLSetIdStr(dsh.ProductID) + ","
                            + dsh.Unit.ToString() + "," + dsh.ChildrenAmount.ToString() + "," + Utils.SQLBoolean(dsh.Selected)
                            + ")";
                    pCmd = new SqlCommand(sqlQuery, pConn);
                    pCmd.ExecuteNonQuery();
                }
            }

            pConn.Close();
        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not save Product Rate", pErr);
        }
    }

    /// <summary>
    /// True if any entry has the product id; a null list gives false.
    /// </summary>
    public bool ProductExist(int pProductID)
    {
        if (mExtraProducts == null) { return false; }
        foreach (Structs.ExtraProduct dsh in mExtraProducts)
        {
            if (dsh.ProductID == pProductID) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Returns the Unit amount of the first matching product, or 0 when there is none or the list
    /// is null. Use ProductExist to tell a missing product from a stored 0.
    /// </summary>
    public decimal GetExtraProductRate(int pExtraProductID)
    {
        decimal productRate = 0;
        if (mExtraProducts == null) { return productRate; }
        foreach (Structs.ExtraProduct dsh in mExtraProducts)
        {
            if (dsh.ProductID == pExtraProductID)
            {
                productRate = dsh.Unit;
                break;
            }
        }
        return productRate;
    }

    /// <summary>
    /// A negative id returns "Custom Package" without a query; id 0 is still queried. A missing row
    /// also returns "Custom Package", while an existing row returns whatever SQLGetString reads
    /// from the stored name.
    /// </summary>
    public static string GetPackageName(int pCustomRateID)
    {
        string returnStr = "Custom Package";

        if (pCustomRateID < 0)
        {
            return returnStr;
        }

        SqlDataReader pReader;

        SqlConnection pConn = Utils.newConnection();
        try
        {
            String sqlQuery = "SELECT PackageName"
                     + " FROM SdCustomRates WHERE CustomRateID=@CustomRateID";
            pConn.Open();
            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.Parameters.Add("@CustomRateID", System.Data.SqlDbType.Int).Value = pCustomRateID;
            pReader = pCmd.ExecuteReader();

            if (pReader.Read())
            {
                returnStr = Utils.SQLGetString(pReader, 0);
            }

            pReader.Close();
            pConn.Close();
        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not load the package name", pErr);
        }
        return returnStr;
    }

    /// <summary>
    /// Returns false for a negative id or a missing row; otherwise the stored IsPackage value,
    /// which throws on NULL through GetBoolean.
    /// </summary>
    public static bool IsCustomPackage(int pCustomRateID)
    {
        bool success = false;
        if (pCustomRateID < 0)
        {
            return success;
        }

        SqlDataReader pReader;

        SqlConnection pConn = Utils.newConnection();

        try
        {
            string sqlQuery = "SELECT IsPackage"
                     + " FROM SdCustomRates WHERE CustomRateID=@CustomRateID";
            pConn.Open();
            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.Parameters.Add("@CustomRateID", System.Data.SqlDbType.Int).Value = pCustomRateID;
            pReader = pCmd.ExecuteReader();

            if (pReader.Read())
            {
                success = pReader.GetBoolean(0);
            }

            pReader.Close();
            pConn.Close();
        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not load the package info", pErr);
        }
        return success;
    }

    /// <summary>
    /// Detaches the rate from reservations before deleting it.
    /// </summary>
    public static bool Delete(int pCustomRateID)
    {
        return delete(pCustomRateID, Enums.deleteType.Reservation);
    }

    /// <summary>
    /// Detaches the rate from quotes through the CustomRateID column.
    /// </summary>
    public static bool DeleteQuote(int pCustomRateID)
    {
        return delete(pCustomRateID, Enums.deleteType.Quote);
    }

    /// <summary>
    /// Detaches the rate from quotes through the ConfCustomRateID column.
    /// </summary>
    public static bool DeleteQuoteConf(int pCustomRateID)
    {
        return delete(pCustomRateID, Enums.deleteType.QuoteConf);
    }

    /// <summary>
    /// Runs three steps on one connection in order: set references to this rate to NULL, delete its
    /// product rows, then delete the rate row. This leaves no quote or reservation pointing at a
    /// removed id. Only the first step depends on the delete type.
    /// </summary>
    private static bool delete(int pCustomRateID, Enums.deleteType pTypeDelete)
    {
        bool success = false;

        if (pCustomRateID <= 0)
        {
            return false;
        }

        string sqlQuery;

        if (pTypeDelete == Enums.deleteType.Quote)
        {
            // The @CustomRateID parameter is bound to DBNull further down, so every matching row
            // has its CustomRateID set to NULL.
            sqlQuery = "UPDATE SdQuotes SET CustomRateID = @CustomRateID WHERE CustomRateID = " + pCustomRateID.ToString();
        }
        else if (pTypeDelete == Enums.deleteType.QuoteConf)
        {
            sqlQuery = "UPDATE SdQuotes SET ConfCustomRateID = @CustomRateID WHERE ConfCustomRateID = " + pCustomRateID.ToString();
        }
        else if (pTypeDelete == Enums.deleteType.Reservation)
        {
            sqlQuery = "UPDATE SdReservations SET CustomRateID = @CustomRateID WHERE CustomRateID = " + pCustomRateID.ToString();
        }
        else
        {
            // An unrecognised delete type returns false before any connection is opened, so
            // nothing is changed.
            return success;
        }

        SqlConnection pConn = Utils.newConnection();

        try
        {
            pConn.Open();

            SqlCommand pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.Parameters.Add("@CustomRateID", System.Data.SqlDbType.Int).Value = System.DBNull.Value;
            pCmd.ExecuteNonQuery();

            sqlQuery = "DELETE FROM SdCustomProductRates WHERE CustomRateID = " + pCustomRateID.ToString();
            pCmd = new SqlCommand(sqlQuery, pConn);
            pCmd.ExecuteNonQuery();

            sqlQuery = "DELETE FROM SdCustomRates WHERE CustomRateID = " + pCustomRateID.ToString();
            pCmd = new SqlCommand(sqlQuery, pConn);
            // Success reflects only the final delete. If the rate row does not exist, the result
            // is false even though the earlier update and product delete already ran.
            success = (pCmd.ExecuteNonQuery()>0);

            pConn.Close();
        }
        catch (Exception pErr)
        {
            pConn.Close();
            throw new Exception("Could not delete custom rate", pErr);
        }
        return success;
    }
}
}
