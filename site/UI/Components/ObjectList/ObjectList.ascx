<%@ Control Language="C#" Inherits="MelraLin.Kernel.WebPartControl" AutoEventWireup="false" %>
<%@ Register TagPrefix="portal" TagName="SearchBy" Src="~/UI/Controls/SearchByControl.ascx" %>
<%@ Register TagPrefix="portal" TagName="Navigator" Src="~/UI/Controls/Navigator.ascx" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Data.SqlClient" %>
<%@ Import Namespace="MelraLin.Kernel" %>
<%@ Import Namespace="MelraLin.Utils" %>
<script runat="server">
	/// <summary>
	/// Example of the kernel's services for parts: the workspace's objects, read with DBExplorer,
	/// filtered by SearchByControl, sorted by DataGridSorter, paged by DataListPager and
	/// Navigator; its page size comes from its part storage.
	/// </summary>
	protected DataGridSorter Sorter;
	protected DataListPager Pager;

	protected override void OnInit(EventArgs e)
	{
		IsOrganizeOverrided = true;
		Sorter = new DataGridSorter(dgObjects, ControlViewState);
		Sorter.DefaultSortColumn = "ObjectID";
		Pager = new DataListPager(ControlViewState);
		dgObjects.SortCommand += new DataGridSortCommandEventHandler(Sorter.OnSortCommand);
		navObjects.OnEvent += new MelraLin.Utils.EventHandler(navObjects_OnEvent);
		base.OnInit(e);
	}

	/// <summary>
	/// The rows are read before the search control's Load, which filters them; the navigator is
	/// set up before the clicks that move it.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		SqlConnection Connection = DBExplorer.db_connect(Workspace.Current.Connection.String);
		try
		{
			sbObjects.DataView = DBExplorer.db_Execute(Connection, "SELECT ObjectID, ObjectValue, Name, ObjectTypeID FROM Objects").Tables[0].DefaultView;
		}
		finally
		{
			Connection.Close();
		}
		Sorter.InitSortCommand();
		ApplyPaging();
		base.OnLoad(e);
	}

	protected void ApplyPaging()
	{
		int PageSize = (int)PartStorage.GetParam("PageSize");
		DataView View = sbObjects.DataView;
		Pager.Init(View, View.Count, PageSize);
		Pager.CurrentPageIndex = navObjects.InitByPage(Pager.CurrentPageIndex, View.Count, PageSize);
	}

	protected override void OnPreRender(EventArgs e)
	{
		sbObjects.DataView.Sort = Sorter.SortExpression;
		Sorter.InitDataGridColumns();
		ApplyPaging();
		dgObjects.DataSource = Pager.DataSource;
		dgObjects.DataBind();
		if (sbObjects.DataView.Count == 0) ErrorMessage = "No object matches the search.";
		base.OnPreRender(e);
	}

	void navObjects_OnEvent(object sender, CEventArgs e)
	{
		Pager.CurrentPageIndex = (int)e.argument;
	}

	protected void dgObjects_ItemCommand(object sender, DataGridCommandEventArgs e)
	{
		RaiseWebPartEvent(TargetType.wpName, WebPart.Name, e.CommandName, ((LinkButton)e.CommandSource).Text);
	}

	protected void lbHelp_Click(object sender, EventArgs e)
	{
		RaiseWebPartEvent(TargetType.wpID, "wp_About", "ShowPage", "ObjectsHelp.html");
	}

	public override void HandleWebPartEvent(string Command, object Argument)
	{
		if (Command == "Select") StatusMessage = "Selected " + Argument;
	}

	public override void Organize()
	{
		StatusMessage = "Organize: search, sort and page the list with the controls above and below it.";
	}
</script>
<portal:SearchBy id="sbObjects" runat="server" />
<asp:DataGrid id="dgObjects" runat="server" AutoGenerateColumns="false" AllowSorting="true" CellPadding="2" OnItemCommand="dgObjects_ItemCommand">
	<Columns>
		<asp:BoundColumn DataField="ObjectID" HeaderText="ID" SortExpression="ObjectID" />
		<asp:ButtonColumn DataTextField="ObjectValue" HeaderText="Object" CommandName="Select" SortExpression="ObjectValue" />
		<asp:BoundColumn DataField="Name" HeaderText="Name" SortExpression="Name" />
		<asp:BoundColumn DataField="ObjectTypeID" HeaderText="Type" SortExpression="ObjectTypeID" />
	</Columns>
</asp:DataGrid>
<portal:Navigator id="navObjects" runat="server" />
<asp:LinkButton id="lbHelp" runat="server" Text="Help" OnClick="lbHelp_Click" />
