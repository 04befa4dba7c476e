<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% DynamicViewData data = DynamicViewData.GetDynamicViewData(this); object item = data.DataItem; %>
<h1>Edit <%= data.MetaTable.EntityType.Name %></h1>
<% foreach (string message in data.FormErrorInfo == null ? new string[0] : data.FormErrorInfo.ErrorMessages.ToArray()) { %><p class="error"><%= Server.HtmlEncode(message) %></p><% } %>
<% using (Html.Form("Update", data.MetaTable.EntityType.Name, "id=" + DynamicMvcUtil.GetEntityKeyString(item), FormExtensions.FormMethod.post, null)) { %>
  <table>
    <% foreach (var member in data.DisplayMetaMembers) { %>
    <tr><th><%= member.Name %></th><td><% if (data.MetaTable.IdentityMetaMembers.Contains(member)) data.Render(item, member.Name); else data.RenderEdit(item, member.Name); %></td></tr>
    <% } %>
  </table>
  <%= Html.Hidden("formSubmit", "1") %><input type="submit" value="Update" />
<% } %>
</asp:Content>
