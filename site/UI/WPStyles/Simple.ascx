<%@ Control Language="C#" Inherits="MelraLin.Kernel.WebPartContainer" AutoEventWireup="false" %>
<div class='<%=Style.CSSClass("Zone")%>'>
	<table id="WPZone" runat="server" cellpadding="0" cellspacing="0">
		<tr id="WPTitleZone" runat="server">
			<td>
				<div class='<%=Style.CSSClass("Title")%>'>
					<asp:Label id="lblTitle" runat="server" />
					<asp:ImageButton id="ibOrganize" runat="server" ImageUrl="Images/Kernel/organize.gif" />
					<asp:ImageButton id="ibMinimize" runat="server" />
					<asp:ImageButton id="ibRefresh" runat="server" ImageUrl="Images/Kernel/restore.gif" />
				</div>
			</td>
		</tr>
		<tr>
			<td>
				<table id="WPContent" runat="server" width="100%">
					<tr>
						<td><div style='<%=Style.CSSStyle("Content")%>'><asp:PlaceHolder id="phContent" runat="server" /></div></td>
					</tr>
					<tr id="trStatus" runat="server">
						<td class="Status"><asp:Label id="lblStatus" runat="server" /></td>
					</tr>
					<tr id="trError" runat="server">
						<td class="Error"><asp:Label id="lblError" runat="server" /></td>
					</tr>
				</table>
			</td>
		</tr>
	</table>
</div>
