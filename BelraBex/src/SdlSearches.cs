/*
 * Stores saved searches in SdSearches and their criteria rows in SdSearchRows, with ids for both
 * tables drawn from SdlSequence.GetNextValue. A search is created with InsertSearch and filled
 * with InsertSearchRow, while LoadSearches and LoadSearchRows read them back into lists the caller
 * passes in. Search_Update brings the stored rows of a search in line with a new list by position,
 * and Search_Delete removes a search together with its rows. Each method opens and closes its own
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using static BelraBex.Structs;
using SBase;


namespace BelraBex
{
  /// <summary>
  /// Class for all things to do with search functions
  /// </summary>
  public class SdlSearches
  {
    public SdlSearches()
    {
    }

    /// <summary>
    /// Name and id of one saved search, as read by LoadSearches.
    /// </summary>
    public class search
    {
      public string mName;
      public int mID;
    }

    /// <summary>
    /// One criterion row; mID is its SearchRowID and searchID the owning search, each -1 when its
    /// column is null.
    /// </summary>
    public class searchRow
    {
      public string field;
      public string valText;
      public int comp;
      public DateTime dateTime;
      public int searchID;
      public int mID;
    }

    /// <summary>
    /// Creates a search header and returns its new id. The id comes from GetNextValue, which uses
    /// its own connection rather than SQLcon; an id below zero skips the insert and is still
    /// returned.
    /// </summary>
    public static int InsertSearch(string name, string sql, string tableName)
    {
      int id;
      SqlConnection SQLcon = Utils.newConnection();

      SQLcon.Open();
      id = SdlSequence.GetNextValue("SdSearches");
      if (id >= 0)
      {
        SqlCommand cmd = new SqlCommand("INSERT INTO SdSearches (SearchID, [Name], SearchString, TableName)  VALUES (@SearchID,@Name,@SearchString,@TableName)", SQLcon);
        cmd.Parameters.Add("@SearchID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(id);
        cmd.Parameters.Add("@Name", System.Data.SqlDbType.VarChar).Value = name;
        cmd.Parameters.Add("@SearchString", System.Data.SqlDbType.VarChar).Value = sql;
        cmd.Parameters.Add("@TableName", System.Data.SqlDbType.VarChar).Value = tableName;
        cmd.ExecuteNonQuery();
      }
      SQLcon.Close();

      return id;
    }

    public static bool Search_Delete(int searchID)
    {
      SqlConnection SQLcon = Utils.newConnection();
      SQLcon.Open();
      // The rows are deleted first, then the header, so no rows are left pointing to a removed
      // search.
      SqlCommand cmd1 = new SqlCommand("DELETE FROM SdSearchRows WHERE SearchID = " + searchID.ToString(), SQLcon);
      cmd1.ExecuteNonQuery();
      SQLcon.Close();

      SQLcon.Open();
      SqlCommand cmd = new SqlCommand("DELETE FROM SdSearches WHERE SearchID = " + searchID.ToString(), SQLcon);
      // The result reflects only the header delete: true if a search with that id existed.
      bool result = cmd.ExecuteNonQuery() > 0;
      SQLcon.Close();

      return result;
    }

    /// <summary>
    /// Updates stored rows by position, so the k-th stored row gets the values of newRows[k]. With
    /// 3 stored rows and 5 new ones, rows 0 to 2 are updated and 2 rows are inserted. With 4 stored
    /// and 2 new, rows 0 and 1 are updated and rows 2 and 3 are deleted. The result is that of the
    /// last command run, and false when both lists are empty.
    /// </summary>
    public static bool Search_Update(List<searchRow> newRows, int searchID)
    {
      bool result = false;
      int id;
      SqlConnection SQLcon = Utils.newConnection();
      List<searchRow> rows = new List<searchRow>();
      // Reads the current rows; their order is the order LoadSearchRows receives them in, since
      // its query has no ORDER BY.
      LoadSearchRows(ref rows, searchID);

      int k = 0;

      if (newRows.Count >= rows.Count)
      {
        foreach (searchRow row in rows)
        {
          SQLcon.Open();
          SqlCommand cmd = new SqlCommand("UPDATE SdSearchRows SET Field = @Field, Comparison = @Comparison, ValueText = @ValueText, ValueDate = @ValueDate WHERE SearchRowID = " + row.mID.ToString(), SQLcon);
          cmd.Parameters.Add("@Field", System.Data.SqlDbType.VarChar).Value = newRows[k].field;
          cmd.Parameters.Add("@Comparison", System.Data.SqlDbType.Int).Value = newRows[k].comp;
          cmd.Parameters.Add("@ValueText", System.Data.SqlDbType.VarChar).Value = newRows[k].valText;
          cmd.Parameters.Add("@ValueDate", System.Data.SqlDbType.DateTime).Value = newRows[k].dateTime;
          result = cmd.ExecuteNonQuery() > 0;
          SQLcon.Close();
          k++;
        }
        // k continues from the number of updated rows, so only the surplus new rows are inserted.
        for (; k < newRows.Count; k++)
        {
          SQLcon.Open();
          id = SdlSequence.GetNextValue("SdSearchRows");
          if (id >= 0)
          {
            SqlCommand cmd = new SqlCommand("INSERT INTO SdSearchRows (SearchRowID, Field, SearchID, Comparison, ValueText, ValueDate)  VALUES (@SearchRowID,@Field,@SearchID,@Comparison,@ValueText,@ValueDate)", SQLcon);
            cmd.Parameters.Add("@SearchRowID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(id);
            cmd.Parameters.Add("@Field", System.Data.SqlDbType.VarChar).Value = newRows[k].field;
            cmd.Parameters.Add("@SearchID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(searchID);
            cmd.Parameters.Add("@Comparison", System.Data.SqlDbType.Int).Value = newRows[k].comp;
            cmd.Parameters.Add("@ValueText", System.Data.SqlDbType.VarChar).Value = newRows[k].valText;
            cmd.Parameters.Add("@ValueDate", System.Data.SqlDbType.DateTime).Value = newRows[k].dateTime;
            result = cmd.ExecuteNonQuery() > 0;
          }
          SQLcon.Close();
        }
      }

      else
      {
        // Here newRows is the shorter list, so k runs in step with n over it.
        for (int n = 0; n < newRows.Count; n++)
        {
          SQLcon.Open();
          SqlCommand cmd = new SqlCommand("UPDATE SdSearchRows SET Field = @Field, Comparison = @Comparison, ValueText = @ValueText, ValueDate = @ValueDate WHERE SearchRowID = " + rows[k].mID.ToString(), SQLcon);
          cmd.Parameters.Add("@Field", System.Data.SqlDbType.VarChar).Value = newRows[k].field;
          cmd.Parameters.Add("@Comparison", System.Data.SqlDbType.Int).Value = newRows[k].comp;
          cmd.Parameters.Add("@ValueText", System.Data.SqlDbType.VarChar).Value = newRows[k].valText;
          cmd.Parameters.Add("@ValueDate", System.Data.SqlDbType.DateTime).Value = newRows[k].dateTime;
          result = cmd.ExecuteNonQuery() > 0;
          SQLcon.Close();
          k++;
        }
        // The stored rows left over after the update loop are deleted.
        for (; k < rows.Count; k++)
        {
          SQLcon.Open();
          SqlCommand cmd = new SqlCommand("DELETE FROM SdSearchRows WHERE SearchRowID = " + rows[k].mID.ToString(), SQLcon);
          result = cmd.ExecuteNonQuery() > 0;
          SQLcon.Close();
        }
      }

      return result;
    }

    public static bool Search_Rename(int searchID, string name)
    {
      SqlConnection SQLcon = Utils.newConnection();
      SQLcon.Open();
      SqlCommand cmd = new SqlCommand("UPDATE SdSearches SET [Name] = @Name WHERE SearchID = " + searchID.ToString(), SQLcon);
      cmd.Parameters.Add("@Name", System.Data.SqlDbType.VarChar).Value = name;
      bool result = cmd.ExecuteNonQuery() > 0;
      SQLcon.Close();

      return result;
    }

    /// <summary>
    /// Clears the list first, so on return it holds only the searches for tableName, ordered by
    /// SearchID. Returns true if at least one was found.
    /// </summary>
    public static bool LoadSearches(ref List<search> searches, string tableName)
    {
      bool result = false;
      search tmp;
      SqlConnection SQLcon = Utils.newConnection();

      searches.Clear();

      string sql = "SELECT [Name], SearchID FROM SdSearches WHERE [TableName] = @TableName ORDER BY SearchID";
      SQLcon.Open();
      SqlCommand cmd = new SqlCommand(sql, SQLcon);
      // A null tableName is sent as DBNull.
      cmd.Parameters.Add("@TableName", System.Data.SqlDbType.VarChar).Value = (object)tableName ?? DBNull.Value;
      SqlDataReader reader = cmd.ExecuteReader();

      while (reader.Read())
      {
        tmp = new search();
        tmp.mName = reader.IsDBNull(0) ? "" : reader.GetString(0);
        // A null name becomes "" and a null id becomes -1.
        tmp.mID = reader.IsDBNull(1) ? -1 : Utils.SQLGetId(reader, 1);
        searches.Add(tmp);
        result = true;
      }
      reader.Close();
      SQLcon.Close();

      return result;
    }

    /// <summary>
    /// Clears the list and fills it with the rows of searchID. Returns true if any row was read.
    /// </summary>
    public static bool LoadSearchRows(ref List<searchRow> searchRows, int searchID)
    {
      bool result = false;
      searchRow tmp;
      SqlConnection SQLcon = Utils.newConnection();

      searchRows.Clear();

      string sql = "SELECT [SearchRowID], Field, SearchID, Comparison, ValueText, ValueDate FROM SdSearchRows WHERE SearchID = " + searchID.ToString();
      SQLcon.Open();
      SqlCommand cmd = new SqlCommand(sql, SQLcon);
      SqlDataReader reader = cmd.ExecuteReader();

      while (reader.Read())
      {
        tmp = new searchRow();
        tmp.mID = reader.IsDBNull(0) ? -1 : Utils.SQLGetId(reader, 0);
        tmp.field = reader.IsDBNull(1) ? "" : reader.GetString(1);
        tmp.searchID = reader.IsDBNull(2) ? -1 : Utils.SQLGetId(reader, 2);
        tmp.comp = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
        tmp.valText = reader.IsDBNull(4) ? "" : reader.GetString(4);
        // A null ValueDate becomes the current time, just as a null Comparison becomes 0.
        tmp.dateTime = reader.IsDBNull(5) ? DateTime.Now : reader.GetDateTime(5);

        searchRows.Add(tmp);
        result = true;
      }
      reader.Close();
      SQLcon.Close();

      return result;
    }

    /// <summary>
    /// Adds one criterion row to searchID with a new id from the SdSearchRows sequence. Returns
    /// false if the id is below zero or no row was inserted.
    /// </summary>
    public static bool InsertSearchRow(string field, int comp, string valText, DateTime dateTime, int searchID)
    {
      bool result = false;
      int id;
      SqlConnection SQLcon = Utils.newConnection();

      SQLcon.Open();
      id = SdlSequence.GetNextValue("SdSearchRows");
      if (id >= 0)
      {
        SqlCommand cmd = new SqlCommand("INSERT INTO SdSearchRows (SearchRowID, Field, SearchID, Comparison, ValueText, ValueDate)  VALUES (@SearchRowID,@Field,@SearchID,@Comparison,@ValueText,@ValueDate)", SQLcon);
        cmd.Parameters.Add("@SearchRowID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(id);
        cmd.Parameters.Add("@Field", System.Data.SqlDbType.VarChar).Value = field;
        cmd.Parameters.Add("@SearchID", System.Data.SqlDbType.Int).Value = Utils.SQLSetIdParm(searchID);
        cmd.Parameters.Add("@Comparison", System.Data.SqlDbType.Int).Value = comp;
        cmd.Parameters.Add("@ValueText", System.Data.SqlDbType.VarChar).Value = valText;
        cmd.Parameters.Add("@ValueDate", System.Data.SqlDbType.DateTime).Value = dateTime;
        result = cmd.ExecuteNonQuery() > 0;
      }
      SQLcon.Close();

      return result;
    }

  }
}
