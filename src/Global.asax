<%@ Application Inherits="NullableDate.MvcApplication" Language="C#" %>
