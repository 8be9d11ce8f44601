<%@ Control Language="C#" Inherits="MelraLin.Utils.SearchByControl" AutoEventWireup="false" %>
<asp:Label id="lblSearchBy" runat="server" Text="Search by" AssociatedControlID="ddlSearchBy" />
<asp:DropDownList id="ddlSearchBy" runat="server" />
<asp:Label id="lblValue" runat="server" Text="Value" AssociatedControlID="txtValue" />
<asp:TextBox id="txtValue" runat="server" />
<asp:Button id="bSearch" runat="server" Text="Search" OnCommand="OnSearch" />
<asp:Button id="bRefresh" runat="server" Text="Refresh" OnCommand="OnRefresh" />
