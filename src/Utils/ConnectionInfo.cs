/*
 * Holds the parts of a SQL Server connection and joins them into one connection string through the
 * String property. Every part starts as an empty string, so any part left unset yields an empty
 * value in the result.
 */
using System;
using System.Data.SqlClient;

namespace MelraLin.Utils
{
	public class ConnectionInfo
	{
		protected string _ServerName = "";
		protected string _DatabaseName = "";
		protected string _UserName = "";
		protected string _Password = "";
		protected string _Additional = "";

		public string ServerName
		{
			get { return _ServerName; }
			set { _ServerName = value; }
		}

		public string DatabaseName
		{
			get { return _DatabaseName; }
			set { _DatabaseName = value; }
		}

		public string UserName
		{
			get { return _UserName; }
			set { _UserName = value; }
		}

		public string Password
		{
			get { return _Password; }
			set { _Password = value; }
		}

		public string Additional
		{
			get { return _Additional; }
			set { _Additional = value; }
		}

		/// <summary>
		/// Additional is appended as given after the last separator. Server S, database D, user U,
		/// password P and empty Additional give "server=S;database=D;uid=U;pwd=P;".
		/// </summary>
		public string String
		{
			get 
			{
				return string.Format("server={0};database={1};uid={2};pwd={3};{4}",
					_ServerName,
					_DatabaseName,
					_UserName,
					_Password,
					_Additional);
			}
		}


		public ConnectionInfo()
		{
		}
	}
}
