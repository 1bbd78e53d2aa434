/*
 * Keeps registered routes in insertion order and resolves a request to the first one whose verb
 * and pattern match. Each Add method turns a path template into an anchored, case-insensitive
 * compiled regex and stores the handler with its generic type arguments as Type values. The
 * processor later uses those Types to deserialize and serialize bodies. FindMatchedRoute turns the
 * regex captures into the parameter dictionary carried by MatchedRoute.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Zalleren.Comms.HttpMessage.Routes
{
    public class RouteTable
    {
        private readonly IList<Route> _routes;

        public RouteTable()
        {
            _routes = new List<Route>();
        }

        public IEnumerable<Route> Routes => _routes;

        /// <summary>
        /// Handlers take and return object; the type arguments are only recorded for serialization
        /// and are not checked against the delegate.
        /// </summary>
        public void AddRouteFunction<TResponseBody>(Verb verb, string routePattern,
            Func<MatchedRoute, Task<object>> func)
        {
            _routes.Add(new RouteFunction
            {
                RegExMatcher = new Regex(ToRegexPattern(routePattern), RegexOptions.Compiled | RegexOptions.IgnoreCase),
                Verb = verb,
                ProcessRouteFunction = func,
                TResponseBody = typeof(TResponseBody)
            });
        }

        public void AddRouteFunction<TRequestBody, TResponseBody>(Verb verb, string routePattern,
            Func<MatchedRoute, object, Task<object>> func)
        {
            _routes.Add(new RouteFunctionParam
            {
                RegExMatcher = new Regex(ToRegexPattern(routePattern), RegexOptions.Compiled | RegexOptions.IgnoreCase),
                Verb = verb,
                ProcessRouteFunction = func,
                TResponseBody = typeof(TResponseBody),
                TRequestBody = typeof(TRequestBody)
            });
        }

        public void AddRouteAction(Verb verb, string routePattern, Func<MatchedRoute, Task> action)
        {
            _routes.Add(new RouteAction
            {
                RegExMatcher = new Regex(ToRegexPattern(routePattern), RegexOptions.Compiled | RegexOptions.IgnoreCase),
                Verb = verb,
                ProcessRouteAction = action
            });
        }

        public void AddRouteAction<TRequestBody>(Verb verb, string routePattern, Func<MatchedRoute, object, Task> action)
        {
            _routes.Add(new RouteActionParam
            {
                RegExMatcher = new Regex(ToRegexPattern(routePattern), RegexOptions.Compiled | RegexOptions.IgnoreCase),
                Verb = verb,
                ProcessRouteAction = action,
                TRequestBody = typeof(TRequestBody)
            });
        }

        public MatchedRoute FindMatchedRoute(HttpRequest message)
        {
            // Routes are tried in registration order, so an earlier general pattern shadows a
            // later specific one with the same verb.
            foreach (var route in _routes)
            {
                if (route.Verb != message.Verb)
                    continue;
                // Only the first match's groups are used.
                var matches = route.RegExMatcher.Matches(message.Uri);
                if (matches.Count > 0)
                    return new MatchedRoute
                    {
                        Route = route,
                        UriParams = GetRouteParams(route.RegExMatcher, matches[0].Groups),
                        Request = message
                    };
            }

            return null;
        }

        /// <summary>
        /// Route patterns are path templates ("doors/id/:id", "/departments/{department_id}",
        /// "{id:int}"): each parameter segment becomes a named group (digits only for ":int"), the rest is literal, and the
        /// whole path (leading slash and query string optional) must match.
        /// </summary>
        private static string ToRegexPattern(string routePattern)
        {
            var segments = routePattern.TrimStart('/').Split('/');
            for (var i = 0; i < segments.Length; i++)
            {
                // A segment counts as a parameter only when it is entirely ':name', '{name}' or
                // '{name:constraint}'; exactly one of groups 1 and 2 is non-empty, so joining them
                // gives the name.
                var param = Regex.Match(segments[i], @"^(?::(\w+)|\{(\w+)(?::([^}]*))?\})$");
                // Example: 'doors/id/:id' becomes '^/?doors/id/(?<id>[^/?]+)/?(?:\?.*)?$' and
                // '{id:int}' becomes '(?<id>\d+)'; any other constraint falls back to '[^/?]+',
                // and literal segments are escaped so '.' matches only itself.
                segments[i] = param.Success
                    ? "(?<" + param.Groups[1].Value + param.Groups[2].Value + ">" + (param.Groups[3].Value == "int" ? @"\d+" : "[^/?]+") + ")"
                    : Regex.Escape(segments[i]);
            }

            // Because of the anchors, '/doors/id/7?x=1' matches the example above but
            // '/doors/id/7/extra' does not.
            return "^/?" + string.Join("/", segments) + @"/?(?:\?.*)?$";
        }

        private IDictionary<string, string> GetRouteParams(Regex regex, GroupCollection groups)
        {
            IDictionary<string, string> formattedGroups = new Dictionary<string, string>();

            // GetGroupNames includes the implicit group '0', so UriParams also holds the whole
            // matched text; for '/doors/id/7' the result is {'0': '/doors/id/7', 'id': '7'}.
            var keys = regex.GetGroupNames();

            for (var i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                formattedGroups.Add(key, groups[key].Value);
            }

            return formattedGroups;
        }
    }
}
