<%@ Control Language="C#" Inherits="System.Web.Mvc.MvcFieldTemplateUserControlBase" %><a href="<%= ChildrenPath %>"><%= MetaMember.Name %></a>
