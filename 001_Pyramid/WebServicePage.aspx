<%@ Page Language="C#" Inherits="Pyramid.WebServicePage" %>
<!DOCTYPE html>
<html>
<head><title>Pyramid webbtjänst</title></head>
<body>
<p>Detta är företagets webbtjänst. Beskrivningen finns i <a href="?wsdl">WSDL</a>.</p>
</body>
</html>
