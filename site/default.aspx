<%@ Page Language="C#" Inherits="MelraLin.Kernel.DashboardLoader" AutoEventWireup="false" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Data.SqlClient" %>
<%@ Import Namespace="MelraLin.Kernel" %>
<script runat="server">
	/// <summary>
	/// Before the base steps: the permission loader and, once per session, the workspace
	/// (standalone settings, the database server that PORTAL_DB_SERVER names, the language set).
	/// </summary>
	protected override void OnEarlyStart()
	{
		PermissionLoader = new DBPermissionLoader();
		if (Workspace.Current.LanguageSet.IsLoaded) return;

		Settings.SetDefault();
		string Server = Environment.GetEnvironmentVariable("PORTAL_DB_SERVER");
		if (Server != null) Workspace.Current.Connection.ServerName = Server;
		LoadLanguageSet();
	}

	/// <summary>
	/// The workspace's languages from Am_tbLanguage; the one marked IsDefault, else the first, is
	/// the default.
	/// </summary>
	protected void LoadLanguageSet()
	{
		LanguageSet Set = Workspace.Current.LanguageSet;
		SqlConnection Connection = new SqlConnection(Workspace.Current.Connection.String);
		Connection.Open();
		try
		{
			SqlCommand Command = new SqlCommand("SELECT LanguageID, Name, Identifier, Prefix, IsDefault FROM Am_tbLanguage WHERE WorkspaceID = @WorkspaceID ORDER BY LanguageID", Connection);
			Command.Parameters.Add("@WorkspaceID", SqlDbType.Int).Value = Workspace.Current.ID;
			using (SqlDataReader Reader = Command.ExecuteReader())
			{
				while (Reader.Read())
				{
					Language Language = new Language();
					Language.ID = Convert.ToInt32(Reader["LanguageID"]);
					Language.Name = (string)Reader["Name"];
					Language.Identifier = Convert.ToInt32(Reader["Identifier"]);
					Language.Prefix = Convert.ToString(Reader["Prefix"]);
					Language.SystemPrefix = LanguageSet.GetSystemPrefix(Language.Identifier);
					Set.Languages.Add(Language);
					if (Set.Default == null || Convert.ToBoolean(Reader["IsDefault"])) Set.Default = Language;
				}
			}
			Set.IsLoaded = true;
		}
		finally
		{
			Connection.Close();
		}
	}
</script>
<!DOCTYPE html>
<html>
<head>
	<title><%=HttpUtility.HtmlEncode(Title)%></title>
</head>
<body>
	<form id="frmPortal" runat="server">
		<div class="TitleLinks"><%=TitleLinks%></div>
		<h1 class="Title"><%=HttpUtility.HtmlEncode(Title)%></h1>
		<asp:PlaceHolder id="phDashboard" runat="server" />
	</form>
</body>
</html>
