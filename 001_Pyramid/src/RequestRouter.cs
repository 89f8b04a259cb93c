/*
 * Registers all URL routes once, in the static constructor, under the route table's write lock.
 * Order matters: routes are tried in the order they are added. Example: a POST to "7" passes the
 * constraints and gets a WebService for company 7, while a GET to "7" fails the method check and
 * falls through to WebServicePage.aspx. The route handlers put the company number into
 * Context.Items, which LogWriter later reads.
 */
namespace Pyramid {
    using System;
    using System.Web;
    using System.Web.Routing;

    public class RequestRouter : UrlRoutingModule {
        static RequestRouter() {
            using (RouteTable.Routes.GetWriteLock()) {
                // "methodCheck" is not a URL segment; it is an extra constraint whose Match
                // decides between the service and the page for the same numeric URL.
                RouteTable.Routes.Add(new Route("{company}", null, new RouteValueDictionary(new {company = @"\d+", methodCheck = new RouteToWebService()}), new RouteToWebService()));
                // An empty path, with no company number, goes to the NoCompany page.
                RouteTable.Routes.MapPageRoute("NoCompany", "", "~/NoCompany.aspx");
                // This route has no digit constraint, so any single segment not caught above,
                // numeric or not, shows this page.
                RouteTable.Routes.MapPageRoute("WebServicePage", "{company}", "~/WebServicePage.aspx");
                RouteTable.Routes.Add(new Route("Log/Request", new RouteToRequestLog()));
                RouteTable.Routes.Add(new Route("Log/Response", new RouteToResponseLog()));
                // The \d+ constraint means only digits reach the int.Parse in RouteToFileService.
                RouteTable.Routes.Add(new Route("{company}/file", null, new RouteValueDictionary(new { company = @"\d+" }), new RouteToFileService()));
            }
        }
    }

    internal class RouteToWebService : System.Web.Routing.IRouteHandler, System.Web.Routing.IRouteConstraint {
        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            // The \d+ constraint on this route ensures the value is made of digits before it is
            // parsed.
            var companyNumber = int.Parse(requestContext.RouteData.Values["company"].ToString());
            requestContext.HttpContext.Items["CompanyNumber"] = companyNumber;
            return new Pyramid.WebService(companyNumber);
        }

        /// <summary>Metoden IRouteConstraint.Match används av ASP.NET för att kolla om webservicen ska köras eller om webservice-aspxsidan ska visas.</summary>
        public bool Match(HttpContextBase httpContext, Route route, string parameterName, RouteValueDictionary values, RouteDirection routeDirection) {
            // Query must be exactly "?wsdl", ignoring case; "?wsdl&x=1" does not match.
            return httpContext.Request.HttpMethod == "POST" || httpContext.Request.Url.Query.ToLower() == "?wsdl";
        }
    }

    internal class RouteToRequestLog : System.Web.Routing.IRouteHandler {
        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            return new Pyramid.RequestLog();
        }
    }

    internal class RouteToResponseLog : System.Web.Routing.IRouteHandler {
        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            return new Pyramid.ResponseLog();
        }
    }

    internal class RouteToFileService : System.Web.Routing.IRouteHandler {
        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            var companyNumber = int.Parse(requestContext.RouteData.Values["company"].ToString());
            requestContext.HttpContext.Items["CompanyNumber"] = companyNumber;
            return new Pyramid.FileService(companyNumber);
        }
    }
}
