<%@ Page Language="C#" MasterPageFile="~/Views/Layouts/Site.Master" Inherits="ActionOnlyForControllers.Views.Home.About" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
  <h2>About</h2>
  <p>The About view.</p>
</asp:Content>
