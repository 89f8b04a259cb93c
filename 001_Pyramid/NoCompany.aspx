<%@ Page Language="C#" Inherits="Pyramid.NoCompany" %>
<!DOCTYPE html>
<html>
<head><title>Pyramid webbtjänst</title></head>
<body>
<p>Inget företagsnummer angivet. Ange företagsnumret sist i URL:en, t.ex. http://localhost/pyramid/1 för företag 1.</p>
</body>
</html>
