<%@ Control Language="C#" Inherits="MelraLin.Kernel.WebPartControl" AutoEventWireup="false" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="MelraLin.Kernel" %>
<script runat="server">
	/// <summary>
	/// The page from Content/UserPages/ that the request's HV_HtmlFile names, else the one the
	/// part's HtmlFile parameter names.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		string HtmlFile = Request["HV_HtmlFile"];
		if (HtmlFile == null && PartStorage != null) HtmlFile = (string)PartStorage.GetParam("HtmlFile");
		ShowPage(HtmlFile);
		base.OnLoad(e);
	}

	/// <summary>
	/// ShowPage shows the page the argument names.
	/// </summary>
	public override void HandleWebPartEvent(string Command, object Argument)
	{
		if (Command == "ShowPage") ShowPage((string)Argument);
	}

	protected void ShowPage(string HtmlFile)
	{
		string PagePath = Server.MapPath(Settings.WorkspaceRoot + Settings.UserPagesPath + Path.GetFileName("" + HtmlFile));
		litPage.Text = File.Exists(PagePath) ? File.ReadAllText(PagePath) : "";
	}
</script>
<asp:Literal id="litPage" runat="server" />
