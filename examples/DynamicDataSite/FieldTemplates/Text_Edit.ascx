<%@ Control Language="C#" Inherits="System.Web.Mvc.MvcFieldTemplateUserControlBase" %>
<% HtmlHelper html = ((ViewPage)Page).Html; %>
<%= MetaMember.IsLongString ? html.TextArea(MetaMember.Name, DataValueEditString) : html.TextBox(MetaMember.Name, DataValueEditString) %>
<% if (HasPreviousErrors) foreach (string message in DynamicViewData.FormErrorInfo[MetaMember.Name].ErrorMessages) { %><span class="error"><%= Server.HtmlEncode(message) %></span><% } %>
