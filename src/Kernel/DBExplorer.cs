/*
 * Static helpers run SQL Server queries over a caller-opened SqlConnection and read table schema,
 * foreign keys and single values. Callers open the connection with db_connect and pass it to most
 * other methods, and none of those methods close it. Table and column names are joined into the
 * query text, while lookup values in getField, getAnyField, isExistRecord and makeHistory go in as
 * @-parameters through db_ExecuteCommand. getRelations calls sp_fkeys, then getDBGridField reads
 * each referenced table through getFields and getTypesOfFields to pick a display column.
 * getForeignKeyForFild later finds one of those results by column name.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;
namespace MelraLin.Kernel
{
	///////////////////////////////////////////////////////////////////////
	//	Description	: The Class for analyzing database structure and users
	///////////////////////////////////////////////////////////////////////

	public class DBExplorer
	{
		public	DBExplorer()
		{
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: The SQL Query Normalizer
		///////////////////////////////////////////////////////////////////////

		public static	String ToSQL(String str)
		{
			// Doubles each single quote so the text can sit inside a quoted SQL literal, e.g. it's
			// becomes it''s.
			String	ret = str.Replace("'", "''");
				// Only Windows line breaks are turned into a space; a lone \n or \r is left as is.
				ret = ret.Replace("\r\n", " ");

			return ret;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Connects to the database
		///////////////////////////////////////////////////////////////////////

		public static SqlConnection db_connect(string server) 
		{   
			// An empty server takes the connection string of the DBExplorerConnection setting.
			if (server == "") server = ConfigurationManager.AppSettings["DBExplorerConnection"];
			// Open throws on a bad connection string or an unreachable server, so a returned
			// connection is open.
			SqlConnection myConnection = new SqlConnection(server);    	
			myConnection.Open();
			// The caller owns the returned connection and must close or dispose it.
			return myConnection;
		}
		
		///////////////////////////////////////////////////////////////////////
		//	Description	: Executes SQL Query
		///////////////////////////////////////////////////////////////////////

		public	static	DataSet	db_Execute	(SqlConnection conn, string query)
		{
			// The query text runs unchanged, so any quoting must already be done, e.g. with ToSQL.
			SqlCommand cmd = new SqlCommand(query);
			cmd.Connection = conn;
			SqlDataAdapter databaseCommand = new SqlDataAdapter();
			databaseCommand.SelectCommand = cmd;
			DataSet dsResult = new DataSet();
			try
			{
				// Fill opens the connection itself if it is closed and closes it again afterwards,
				// and leaves an open one open; each result set becomes one table in the DataSet.
				databaseCommand.Fill(dsResult);
			}
			catch(Exception e)
			{
				// The stack trace goes to the console, then throw; rethrows the same exception
				// with its stack intact.
				System.Console.WriteLine(e.StackTrace);
				throw;
			}
			return dsResult;
		}

		///////////////////////////////////////////////////////////////////////
		//	Description	: Executes a prepared SQL command
		///////////////////////////////////////////////////////////////////////

		private	static	DataSet	db_ExecuteCommand	(SqlCommand cmd)
		{
			// Works like db_Execute but takes a built SqlCommand, so its parameters and connection
			// are kept; a statement with no result set yields an empty DataSet.
			SqlDataAdapter databaseCommand = new SqlDataAdapter();
			databaseCommand.SelectCommand = cmd;
			DataSet dsResult = new DataSet();
			try
			{
				databaseCommand.Fill(dsResult);
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.StackTrace);
				throw;
			}
			return dsResult;
		}

		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getRelations.
		///////////////////////////////////////////////////////////////////////

		public static	ArrayList		getRelations(string tableName, SqlConnection conn)
		{
			// Define the needed commands and variables	
			SqlCommand cmd = new SqlCommand();
			  
			cmd.Connection = conn;
			// sp_fkeys lists foreign keys; only @fktable_name gets a value, so the result holds
			// the keys declared on tableName that point at other tables.
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "sp_fkeys";
			cmd.Parameters.Add("@pktable_name",		SqlDbType.NVarChar);
			cmd.Parameters.Add("@pktable_owner",	SqlDbType.NVarChar);
			cmd.Parameters.Add("@pktable_qualifier",SqlDbType.NVarChar);
			cmd.Parameters.Add("@fktable_name",		SqlDbType.NVarChar);
			cmd.Parameters.Add("@fktable_owner",	SqlDbType.NVarChar);
			cmd.Parameters.Add("@fktable_qualifier",SqlDbType.NVarChar);

			cmd.Parameters["@fktable_name"].Value	= tableName;
			
			// Create and fill a DataAdapter and ArrayList
			SqlDataAdapter	Adapter		= new SqlDataAdapter(cmd);
			DataSet			dtRelations	= new DataSet();
			Adapter.Fill(dtRelations);
				
			ArrayList		relations	= new ArrayList();
			
			// sp_fkeys columns are read by position: 2 is the referenced table, 3 its key column,
			// 7 the referencing column in tableName.
			for (int i = 0; i < dtRelations.Tables[0].Rows.Count; i++)
			{
				TableForeignKey tfk		= new TableForeignKey();
				tfk.PKName = "" + dtRelations.Tables[0].Rows[i].ItemArray[3];
				tfk.PKTable = "" + dtRelations.Tables[0].Rows[i].ItemArray[2];
				tfk.FKName = "" + dtRelations.Tables[0].Rows[i].ItemArray[7];
				// Sets FieldForDBGrid and TypeOfFieldForDBGrid, which costs two SELECT * queries
				// against the referenced table for each foreign key.
				getDBGridField(tfk, conn);

				relations.Add(tfk);
			}

			return relations;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: insert and get ID of inserted row..
		///////////////////////////////////////////////////////////////////////
		public	static		int		insertAndGetID(string sql, string idName, string tblName, SqlConnection conn)	
		{
			SqlCommand	command =new SqlCommand();
						command.Connection = conn;
						// SCOPE_IDENTITY returns the last identity value made in this scope, so it
						// reflects the insert in sql and not one made by a trigger.
						command.CommandText = sql + " SELECT SCOPE_IDENTITY() ";
			// ExecuteScalar reads the first column of the first row; an INSERT returns no rows, so
			// that row comes from the appended SELECT.
			object	objID = command.ExecuteScalar();
			
			if (objID == null) return 0;
			
			// The identity value, e.g. 42, is read through its text form into an int.
			return int.Parse(objID.ToString());
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getLastID
		///////////////////////////////////////////////////////////////////////
		public	static		int		getLastID(string idName, string tblName, SqlConnection conn)	
		{
			// Every row of the table is fetched only to read the top one after sorting descending
			// by idName.
			string		sqlStr		= "SELECT * FROM " + tblName + " ORDER BY " + idName + " DESC ";
			DataSet		ds			= db_Execute(conn, sqlStr);
			int			lastID		= 0;

			try
			{
				lastID = int.Parse(ds.Tables[0].Rows[0][idName].ToString());
			}
			catch (Exception e)
			{
				// An empty table makes Rows[0] throw; the message is then written into the current
				// HTTP response and 0 is returned, so this needs a live HttpContext.
				HttpContext.Current.Response.Write("<hr>"+e.Message+"<hr>");
			}
			return lastID;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Retrieves fields to display in dbGrid
		///////////////////////////////////////////////////////////////////////

		private static		void	getDBGridField(TableForeignKey tfk, SqlConnection conn)
		{
			// Both lists come from the same SELECT * result, so index i names and types the same
			// column in each.
			ArrayList	columns		= getFields(tfk.PKTable, conn);
			ArrayList	types		= getTypesOfFields(tfk.PKTable, conn);
			
			// Picks the first column whose name ends in Name or name and keeps column 1 until one
			// is found, e.g. ID, Code, ColorName gives ColorName and ID, Code gives Code; with no
			// match the table needs at least two columns.
			for (int i = 0; i < columns.Count; i++)
				if (((string)columns[i]).EndsWith("Name") || ((string)columns[i]).EndsWith("name"))
				{
					tfk.FieldForDBGrid = (string)columns[i];
					tfk.TypeOfFieldForDBGrid = (string)types[i];
					break;
				}
				else
				{
					tfk.FieldForDBGrid = (string)columns[1];
					tfk.TypeOfFieldForDBGrid = (string)types[1];
				}

			if (tfk.FieldForDBGrid == "")
			{
				tfk.FieldForDBGrid = (string)columns[1];
				tfk.TypeOfFieldForDBGrid = (string)types[1];
			}
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Get fields of tables.
		///////////////////////////////////////////////////////////////////////

		private static		ArrayList		getFields(string tableName, SqlConnection conn)
		{
			// SELECT * is run for its column list, but all rows are read as well.
			SqlCommand cmd = new SqlCommand("SELECT * FROM " + tableName);
			cmd.Connection = conn;
			SqlDataAdapter databaseCommand = new SqlDataAdapter();
			databaseCommand.SelectCommand = cmd;
			DataSet dsResult = new DataSet();
			try
			{
				databaseCommand.Fill(dsResult);
			}
			catch	
			{
				throw;
			}

			ArrayList	columns  = new ArrayList();

			// Names are added in the table's column order.
			for (int i = 0; i < dsResult.Tables[0].Columns.Count; i++)
				columns.Add(dsResult.Tables[0].Columns[i].ColumnName);

			return columns;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: reads available types of fileds
		///////////////////////////////////////////////////////////////////////

		public static		ArrayList		getTypesOfFields(string tableName, SqlConnection conn)
		{
			SqlCommand cmd = new SqlCommand("SELECT * FROM " + tableName);
			cmd.Connection = conn;
			SqlDataAdapter databaseCommand = new SqlDataAdapter();
			databaseCommand.SelectCommand = cmd;
			DataSet dsResult = new DataSet();
			try
			{
				databaseCommand.Fill(dsResult);
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.StackTrace);
				throw;
			}

			ArrayList	columns  = new ArrayList();

			for (int i = 0; i < dsResult.Tables[0].Columns.Count; i++)
				columns.Add(dsResult.Tables[0].Columns[i].DataType.Name);

			return columns;
		}

		///////////////////////////////////////////////////////////////////////
		//	Description	: Returns Foreign key now
		///////////////////////////////////////////////////////////////////////
		public	static	TableForeignKey	getForeignKeyForFild(string name, ArrayList relations)
		{
			// The match is case-insensitive and the first match wins; no match or an empty list
			// returns null.
			for (int i = 0; i < relations.Count; i++)
			{
				TableForeignKey tfk = (TableForeignKey)relations[i];

				if (tfk.FKName.ToLower().Equals(name.ToLower()))
					return tfk;
			}

			return null;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getOptionValues
		///////////////////////////////////////////////////////////////////////

		public static	void	getOptionValues(SqlConnection Conn, string vcurrent, string optionName, string idFieldName, string valueFieldName, ListItemCollection list)
		{
			string		sqlStr;
			string		text="", value;

			list.Clear();

			// Selects the id and the display value, sorted by id.
			sqlStr = "SELECT " + idFieldName + "," + valueFieldName + " FROM " + optionName+" ORDER BY "+idFieldName;
					
			try
			{
				DataSet		op		= db_Execute(Conn, sqlStr);
				DataTable	dt		= op.Tables[0];
				
				for (int i = 0; i < dt.Rows.Count ; i++)
				{
					// Column 1 is the display text and column 0 the id; the "" + turns a DBNull
					// into an empty string.
					text	= "" + dt.Rows [i].ItemArray.GetValue(1);
					value	= "" + dt.Rows [i].ItemArray.GetValue(0);

					// Shows both id and text, e.g. the row 3, Red becomes item text 3 - Red with
					// value 3.
					ListItem	li = new ListItem(value + " - " + text, value);

					list.Add(li);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getOptionValues
		///////////////////////////////////////////////////////////////////////

		public static	void	getOptionValuesWithoutClear(SqlConnection Conn, string vcurrent, string optionName, string idFieldName, string valueFieldName, ListItemCollection list)
		{
			string		sqlStr;
			string		text="", value;

			// Unlike getOptionValues, the list is not cleared, so items are appended after any
			// already present.
			sqlStr = "SELECT " + idFieldName + "," + valueFieldName + " FROM " + optionName+" ORDER BY "+idFieldName;
					
			try
			{
				DataSet		op		= db_Execute(Conn, sqlStr);
				DataTable	dt		= op.Tables[0];
				
				for (int i = 0; i < dt.Rows.Count ; i++)
				{
					text	= "" + dt.Rows [i].ItemArray.GetValue(1);
					value	= "" + dt.Rows [i].ItemArray.GetValue(0);

					// The item text is only the display value.
					ListItem	li = new ListItem(text, value);

					list.Add(li);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getOptionValuesWithoutIDs
		///////////////////////////////////////////////////////////////////////

		public	static	void	getOptionValuesWithoutIDs(SqlConnection Conn, string vcurrent, string optionName, string idFieldName, string valueFieldName, string orderFieldName, ListItemCollection list)
		{
			string		sqlStr;
			string		text="", value;


			list.Clear();

			// Sorted by orderFieldName instead of the id, and the item text carries no id.
			sqlStr = "SELECT " + idFieldName + "," + valueFieldName + " FROM " + optionName+" ORDER BY "+orderFieldName;
					
			try
			{
				DataSet		op		= db_Execute(Conn, sqlStr);
				DataTable	dt		= op.Tables[0];
				
				for (int i = 0; i < dt.Rows.Count ; i++)
				{
					text	= "" + dt.Rows [i].ItemArray.GetValue(1);
					value	= "" + dt.Rows [i].ItemArray.GetValue(0);

					ListItem	li = new ListItem(text, value);

					list.Add(li);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getField
		///////////////////////////////////////////////////////////////////////

		public	static	string	getField(string login, string fieldName, SqlConnection Conn)
		{
			// Only the login goes in as a parameter; fieldName is placed into the query text.
			string		sqlStr = "SELECT " + fieldName + " FROM users WHERE username=@login";
			SqlCommand	cmd = new SqlCommand(sqlStr, Conn);
			// A null login is sent as an empty string.
			cmd.Parameters.AddWithValue("@login", login ?? "");
			DataSet		dsResult = db_ExecuteCommand(cmd);
			// No matching user returns an empty string; with several, the first row returned is
			// used.
			if (dsResult.Tables[0].Rows.Count == 0) return "";
			string		fieldValue= "" + dsResult.Tables[0].Rows [0].ItemArray.GetValue(0);

			if ("" + fieldValue == null) return "";
			else return "" + fieldValue;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method getAnyField
		///////////////////////////////////////////////////////////////////////

		public	static	string	getAnyField(string idName, string idValue, string tableName, string fieldName, SqlConnection Conn)
		{
			string		sqlStr = "SELECT " + fieldName + " FROM " + tableName + " WHERE "+idName+"=@idValue";
			SqlCommand	cmd = new SqlCommand(sqlStr, Conn);
			cmd.Parameters.AddWithValue("@idValue", idValue ?? "");
			DataSet		dsResult = db_ExecuteCommand(cmd);

			try
			{
				// Rows[0] throws when nothing matches, and the catch turns that into an empty
				// string.
				string		fieldValue= "" + dsResult.Tables[0].Rows [0].ItemArray.GetValue(0);

				if ("" + fieldValue == null) return "";
				else return "" + fieldValue;
			}
			catch (Exception)
			{
				return "";
			}
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method isExistRecord
		///////////////////////////////////////////////////////////////////////

		public static	bool	isExistRecord(string idName, string idValue, string tableName, SqlConnection Conn)
		{
			string	sql		= "";
			int		retVal	= 0;

			try 
			{
				sql = "SELECT COUNT(*) FROM " + tableName + " WHERE (" + idName + " = @idValue)";
				SqlCommand	cmd = new SqlCommand(sql, Conn);
				cmd.Parameters.AddWithValue("@idValue", idValue ?? "");
				// COUNT(*) comes back boxed as an int, so the cast holds; one or more matches give
				// true.
				retVal = (int)cmd.ExecuteScalar();
			}
			catch (Exception) 
			{
				throw;
			}
			return retVal > 0;
		}
		///////////////////////////////////////////////////////////////////////
		//	Description	: Method makeHistory
		///////////////////////////////////////////////////////////////////////

		public static	void	makeHistory(string idName, string idValue, string tableName, string historyTableName, SqlConnection Conn)
		{
			// Copies the matching rows as they are, so historyTableName must take the source's
			// columns in the same order with compatible types.
			string	sql = " INSERT INTO " + historyTableName + " SELECT * FROM " + tableName + " WHERE " + idName + " = @idValue";
			SqlCommand	cmd = new SqlCommand(sql, Conn);
			cmd.Parameters.AddWithValue("@idValue", idValue ?? "");
			
			// db_ExecuteCommand only runs the INSERT here, and its empty DataSet is discarded.
			db_ExecuteCommand(cmd);
		}
	}
}
