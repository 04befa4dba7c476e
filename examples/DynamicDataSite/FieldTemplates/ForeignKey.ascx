<%@ Control Language="C#" Inherits="System.Web.Mvc.MvcFieldTemplateUserControlBase" %>
<% if (DataValue != null) { %><a href="<%= ForeignKeyPath %>"><%= Server.HtmlEncode(Convert.ToString(DataBinder.Eval(DataValue, "Name"))) %></a><% } %>
