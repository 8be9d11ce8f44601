using System;
using System.Data;
using System.Data.SqlClient;

namespace MelraLin.Kernel
{
	/// <summary>
	/// Reads the current user's rights on dashboards and web parts from the workspace database's
	/// Permissions table, one row per user and item ID. An item without a row may be read, and
	/// nothing more.
	/// </summary>
	public class DBPermissionLoader : IPermissionLoader
	{
		protected SqlConnection _Connection;

		public void Open()
		{
			_Connection = new SqlConnection(Workspace.Current.Connection.String);
			_Connection.Open();
		}

		public void Load(PermissionItem Item)
		{
			SqlCommand Command = new SqlCommand("SELECT [Create], [Read], [Update], [Delete], [Execute] FROM Permissions WHERE WorkspaceID = @WorkspaceID AND UserID = @UserID AND ObjectValue = @ObjectValue", _Connection);
			Command.Parameters.Add("@WorkspaceID", SqlDbType.Int).Value = Workspace.Current.ID;
			Command.Parameters.Add("@UserID", SqlDbType.Int).Value = User.Current.ID;
			Command.Parameters.Add("@ObjectValue", SqlDbType.NVarChar, 200).Value = Item.ID;
			using (SqlDataReader Reader = Command.ExecuteReader())
			{
				bool IsFound = Reader.Read();
				Item.Create = IsFound && Convert.ToBoolean(Reader["Create"]);
				Item.Read = !IsFound || Convert.ToBoolean(Reader["Read"]);
				Item.Update = IsFound && Convert.ToBoolean(Reader["Update"]);
				Item.Delete = IsFound && Convert.ToBoolean(Reader["Delete"]);
				Item.Execute = IsFound && Convert.ToBoolean(Reader["Execute"]);
			}
		}

		public void Close()
		{
			if (_Connection != null) _Connection.Close();
		}
	}
}
