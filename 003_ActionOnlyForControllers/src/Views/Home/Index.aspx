<%@ Page Language="C#" MasterPageFile="~/Views/Layouts/Site.Master" Inherits="ActionOnlyForControllers.Views.Home.Index" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>Index</h2>
  <p>Welcome to the home page. Read <a href="<%= Url.Action("About", "Home") %>">about</a> it.</p>
</asp:Content>
