<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% DynamicViewData data = DynamicViewData.GetDynamicViewData(this); object item = data.DataItem; %>
<h1><%= data.MetaTable.EntityType.Name %></h1>
<table>
  <% foreach (var member in data.DisplayMetaMembers) { %>
  <tr><th><%= member.Name %></th><td><% data.Render(item, member.Name); %></td></tr>
  <% } %>
</table>
<p><a href="<%= data.MakeUrl("edit", item) %>">Edit</a> | <a href="<%= data.MakeUrl("destroy", item) %>">Delete</a> | <a href="<%= Url.Action("list", data.MetaTable.EntityType.Name) %>">List</a></p>
</asp:Content>
