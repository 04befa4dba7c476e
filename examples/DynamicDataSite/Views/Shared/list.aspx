<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% DynamicViewData data = DynamicViewData.GetDynamicViewData(this); %>
<h1><%= data.MetaTable.EntityType.Name %> list</h1>
<table>
  <tr>
    <% foreach (var member in data.DisplayShortMetaMembers) { %>
      <th><% if (member.GetType() == typeof(System.Web.DynamicData.DynamicMetaMember)) { %><a href="?sort=<%= member.Name %>"><%= member.Name %></a><% } else { %><%= member.Name %><% } %></th>
    <% } %>
    <th></th>
  </tr>
  <%-- Read whole before the rows load their parents: SQLite allows one open reader a connection. --%>
  <% foreach (object item in data.Data.Cast<object>().ToList()) { %>
  <tr>
    <% foreach (var member in data.DisplayShortMetaMembers) { %><td><% data.Render(item, member.Name); %></td><% } %>
    <td><a href="<%= data.MakeUrl("show", item) %>">show</a> <a href="<%= data.MakeUrl("edit", item, true) %>">edit</a></td>
  </tr>
  <% } %>
</table>
<p><a href="<%= data.MakeUrl("new", data.MetaTable.EntityType.Name, null) %>">New <%= data.MetaTable.EntityType.Name %></a></p>
</asp:Content>
