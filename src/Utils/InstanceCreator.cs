/*
 * Holds a SQL connection string and a workspace ID and opens or closes one SqlConnection from
 * them. The parameterless constructor reads both from Kernel.Workspace.Current; the other
 * constructor takes them as arguments. Open creates a new connection on each call and stores it in
 * Conn. Close needs Conn to be set first, by Open or by the property.
 */
using System;
using System.Data.SqlClient;

namespace MelraLin.Utils
{
	public class InstanceCreator
	{
		protected int _WorkspaceID;
		protected string _ConnectionString;
		protected SqlConnection _Conn;
		//========================================================================
		public int WorkspaceID
		{
			get { return _WorkspaceID; }
			set { _WorkspaceID = value; }
		}
		//--------------------------------------------
		public string ConnectionString
		{
			get { return _ConnectionString; }
			set { _ConnectionString = value; }
		}
		//--------------------------------------------
		public SqlConnection Conn
		{
			get { return _Conn; }
			set { _Conn = value; }
		}

		//========================================================================
		public InstanceCreator()
		{
			_ConnectionString = Kernel.Workspace.Current.Connection.String;
			_WorkspaceID      = Kernel.Workspace.Current.ID;
		}
		
		public InstanceCreator(string ConnectionString, int WorkspaceID)
		{
			_ConnectionString = ConnectionString;
			_WorkspaceID      = WorkspaceID;
		}

		public void Open()
		{
			_Conn = new SqlConnection(_ConnectionString);
			_Conn.Open();
		}

		public void Close()
		{
			_Conn.Close();
		}
	}
}
