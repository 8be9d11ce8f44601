<%@ Control Language="C#" Inherits="MelraLin.Utils.Navigator" AutoEventWireup="false" %>
<table id="tblNavigator" runat="server" class="Navigator">
	<tr>
		<td><asp:ImageButton id="ibFirstPage" runat="server" CommandName="First" OnCommand="NavigationButtonClick" /></td>
		<td><asp:ImageButton id="ibPrevPage" runat="server" CommandName="Previous" OnCommand="NavigationButtonClick" /></td>
		<td><asp:Label id="lblPageInfo" runat="server" /></td>
		<td><asp:ImageButton id="ibNextPage" runat="server" CommandName="Next" OnCommand="NavigationButtonClick" /></td>
		<td><asp:ImageButton id="ibLastPage" runat="server" CommandName="Last" OnCommand="NavigationButtonClick" /></td>
	</tr>
</table>
