<%@ Application Inherits="ActionOnlyForControllers.Global" %>
