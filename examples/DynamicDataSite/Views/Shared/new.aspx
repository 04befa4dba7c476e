<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% DynamicViewData data = DynamicViewData.GetDynamicViewData(this); string name = data.MetaTable.EntityType.Name; %>
<h1>New <%= name %></h1>
<% foreach (string message in data.FormErrorInfo == null ? new string[0] : data.FormErrorInfo.ErrorMessages.ToArray()) { %><p class="error"><%= Server.HtmlEncode(message) %></p><% } %>
<% string returnPath = Request.QueryString["returnPath"];
   using (Html.Form("Create", name, returnPath == null ? "" : "returnPath=" + Server.UrlEncode(returnPath), FormExtensions.FormMethod.post, null)) { %>
  <table>
    <% foreach (var member in data.DisplayMetaMembers) { %>
    <tr><th><%= member.Name %></th><td><% data.RenderInsert(data.MetaTable.EntityType, member.Name); %></td></tr>
    <% } %>
  </table>
  <%= Html.Hidden("formSubmit", "1") %><input type="submit" value="Create" />
<% } %>
</asp:Content>
