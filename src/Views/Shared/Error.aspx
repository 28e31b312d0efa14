<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body><p>Sorry, your request could not be completed.</p></body>
</html>
