<%@ Control Language="C#" Inherits="System.Web.Mvc.MvcFieldTemplateUserControlBase" %>
<% string current = DynamicViewData.FormErrorInfo != null || DataValue == null ? DataValueEditString : DynamicMvcUtil.GetEntityKeyString(DataValue); %>
<select name="<%= MetaMember.Name %>">
  <% foreach (object parent in MetaForeignKeyMember.ParentMetaTable.GetQuery(DynamicViewData.DataContext)) { string key = DynamicMvcUtil.GetEntityKeyString(parent); %>
  <option value="<%= key %>"<%= key == current ? " selected" : "" %>><%= Server.HtmlEncode(Convert.ToString(DataBinder.Eval(parent, "Name"))) %></option>
  <% } %>
</select>
<% if (HasPreviousErrors) foreach (string message in DynamicViewData.FormErrorInfo[MetaMember.Name].ErrorMessages) { %><span class="error"><%= Server.HtmlEncode(message) %></span><% } %>
