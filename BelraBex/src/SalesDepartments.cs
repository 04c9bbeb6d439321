/*
 * Reads every row of SdlSalesDepartments into a new list of SalesDepartment objects, which
 * SalesDepartment.Save uses to refresh SdlCache.SalesDepartments. The table is counted first, and
 * an empty table returns an empty list without running the select. Inactive departments are
 * included, and since the query has no ORDER BY, the rows come back in no set order.
 */
using System;
using System.Collections.Generic;
using SBase;

namespace BelraBex
{
    public class SalesDepartments
    {
        public SalesDepartments()
        {
        }
        public static List<SalesDepartment> LoadAll()
        {
            System.Data.SqlClient.SqlDataReader rs;
            System.Data.SqlClient.SqlConnection connection;
            List<SalesDepartment> pResult = new List<SalesDepartment>();
            connection = Utils.newConnection();
            try
            {
                if (Utils.CountRows("SdlSalesDepartments", "", connection) > 0)
                {
                    System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("SELECT DepartmentID,Name,Description,Location,Printer,IsActive,StorageAreaID FROM SdlSalesDepartments", connection);
                    connection.Open();
                    rs = command.ExecuteReader();
                    while (rs.Read())
                    {
                        SalesDepartment vCurr = new SalesDepartment();
                        vCurr.SalesDepartmentID = Utils.SQLGetId(rs, 0);
                        vCurr.Name = Utils.SQLGetString(rs, 1);
                        vCurr.Description = Utils.SQLGetString(rs, 2);
                        vCurr.Location = Utils.SQLGetString(rs, 3);
                        vCurr.Printer = Utils.SQLGetString(rs, 4);
                        // IsActive is read with GetBoolean, so a NULL in that column throws and
                        // the whole load fails wrapped.
                        vCurr.IsActive = rs.GetBoolean(5);
                        vCurr.StorageAreaID = Utils.SQLGetId(rs, 6);
                        pResult.Add(vCurr);
                    }
                    rs.Close();
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the row count, closes the connection and is
                // rethrown with the original exception kept as the inner one.
                connection.Close();
                throw new Exception("Could not load the Sales Departments!", ex);
            }
            return pResult;
        }

    }
}
