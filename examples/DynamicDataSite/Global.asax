<%@ Application Inherits="DynamicDataSite.Global" %>
