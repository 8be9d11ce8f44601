/*
 * Builds the four control-panel links for one dashboard: content, layout, settings and help. Each
 * link's text comes from the global translation, with the English word as fallback, and its title
 * repeats that text. Its URL is default.aspx under the workspace URL, with the dashboard ID
 * appended. The parameterless constructor leaves every link's fields null and Visible false.
 */
using MelraLin.Utils;

namespace MelraLin.Kernel
{
	public class CommandLink
	{
		public	string			Link;
		public	string			Title;
		public	string			Text;
		public	bool			Visible;		
	}
	
	public class CommandPanel
	{
		public CommandLink			Content				=	new CommandLink();
		public CommandLink			Layout				=	new CommandLink();
		public CommandLink			Properties			=	new CommandLink();
		public CommandLink			Help				=	new CommandLink();
		
		public string				ControlPanel_DashboardID		=	"";

		public CommandPanel()
		{
		}
		public CommandPanel(string DashboardID)
		{
			ControlPanel_DashboardID		=	DashboardID;
			//Content:
			Content.Text			=	Translation.Globale.Translate("Content", "Content");
			Content.Title			=	Content.Text;
			Content.Link			=	CUtil.GetWorkspaceUrl() + "/default.aspx?name=PortalManager&PMCommand=DashContent&dashID=" + ControlPanel_DashboardID;

			//Layout:
			Layout.Text				=	Translation.Globale.Translate("Layout", "Layout");
			Layout.Title			=	Layout.Text;
			Layout.Link				=	CUtil.GetWorkspaceUrl() + "/default.aspx?name=LayoutManager&dashID=" + ControlPanel_DashboardID;

			//Properties:
			Properties.Text			=	Translation.Globale.Translate("Settings", "Settings");
			Properties.Title		=	Properties.Text; 
			Properties.Link			=	CUtil.GetWorkspaceUrl() + "/default.aspx?name=PortalManager&PMCommand=DashEditProperties&dashID=" + ControlPanel_DashboardID;

			//Help:
			Help.Text				=	Translation.Globale.Translate("Help", "Help");
			Help.Title				=	Help.Text; 
			// The dashboard ID is used twice: once as dashID and once as the help file name, so ID
			// "Home" gives HV_HtmlFile=Home.html. It is appended as is, with no URL encoding.
			Help.Link				=	CUtil.GetWorkspaceUrl() + "/default.aspx?name=About&dashID=" + ControlPanel_DashboardID + "&HV_HtmlFile=" + ControlPanel_DashboardID + ".html";
		}
	}
}
