<%@ Page Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<h1>Log in</h1>
<% using (Html.Form("Authenticate", "Account")) { %>
  <p>User name <%= Html.TextBox("Username") %></p>
  <p>Password <%= Html.Password("password") %></p>
  <input type="submit" value="Log in" />
<% } %>
</asp:Content>
