/*
 * Code-behind for the page shown for company URLs that are not service calls.
 */
namespace Pyramid {
    using System;

    public class WebServicePage : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
            // empty
        }
    }
}
