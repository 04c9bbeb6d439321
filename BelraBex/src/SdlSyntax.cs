/*
 * Maps a name to a pair of SQL fragments, one for SQL Server and one for Access, and returns one
 * of them by name; the constructor registers "Today".
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace BelraBex
{
	/// <summary>
	/// Summary description for SdlSyntaxEntry.
	/// </summary>
	public class SdlSyntaxEntry
	{
		private string mSQL;
		private string mAccess;

		public SdlSyntaxEntry(string sql, string access)
		{
			mSQL = sql;
			mAccess = access;
		}

		public SdlSyntaxEntry()
		{
		}

		public string SQL
		{
			get { return mSQL; }
			set { mSQL = value; }
		}

		public string Access
		{
			get { return mAccess; }
			set { mAccess = value; }
		}
	}

	public class SdlSyntax
	{
		private Hashtable mValues;

		public SdlSyntax()
		{
			mValues = new Hashtable();
			Add("Today","GETDATE()", "NOW()");
		}

		public void Add (string name, string MSSqlSyntax, string AccessSyntax)
		{
			// Hashtable.Add throws ArgumentException on a name already registered, so each name
			// can be added only once.
			mValues.Add(name, new SdlSyntaxEntry(MSSqlSyntax, AccessSyntax));
		}
	
		public string this[string name]
		{
			get
			{
				// The switch value is fixed to MSSQL, so the indexer returns the SQL text.
				switch (Enums.SdlDBName.MSSQL)
				{
					case Enums.SdlDBName.MSSQL:
						return ((SdlSyntaxEntry)mValues[name]).SQL;
					case Enums.SdlDBName.Access:
						return ((SdlSyntaxEntry)mValues[name]).Access;
				}
				throw new ArgumentException();
			}
		}

	}
}
