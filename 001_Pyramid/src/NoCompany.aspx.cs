/*
 * Answers service calls (POST or ?wsdl) sent without a company number with a SOAP 1.1 fault, and
 * otherwise renders the page normally.
 */
namespace Pyramid {
    using System;

    public class NoCompany : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
            if (Request.HttpMethod == "POST" || Request.Url.Query.ToLower() == "?wsdl") {
                var fault = new Fault("Inget företagsnummer angivet. Ange företagsnumret sist i URL:en, t.ex. http://localhost/pyramid/1 för företag 1.");
                Response.Clear();
                Response.ContentType = "text/xml";
                fault.WriteToResponse(Response.Output, "text/xml");
                // Hiding the page stops its markup from being rendered after the fault XML.
                this.Visible = false;
            }
        }
    }
}
