/*
 * Checks route pattern matching in RouteTable for three parameter styles: colon names, braces, and
 * braces with a type. It also covers leading slashes, query strings, exact path length and
 * choosing a route by verb. Find builds a new table for each lookup, so the tests share no state.
 */
using System.Threading.Tasks;
using Xunit;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.Comms.HttpMessage.Tests
{
    public class RouteTableTests
    {
        // Patterns as part 012 writes them, in its order ("doors" before its longer paths); each
        // handler answers with its own pattern.
        private static readonly string[] Patterns =
        {
            "doors", "doors/id/:id", "doors/id/:id/status", "/departments/{department_id}",
            "/online/v2/customfields/{id:int}", "rollcallreports/:id/details/:itemid"
        };

        private static MatchedRoute Find(Verb verb, string uri)
        {
            var table = new RouteTable();
            // Each lambda captures its own pattern, because a C# foreach variable is fresh on each
            // iteration, so a handler's answer names the pattern that matched.
            foreach (var pattern in Patterns)
                table.AddRouteFunction<string>(Verb.GET, pattern, m => Task.FromResult<object>(pattern));
            // The DELETE action shares its path with a GET function, so only the verb tells them
            // apart.
            table.AddRouteAction(Verb.Delete, "/departments/{department_id}", m => Task.FromResult(0));
            return table.FindMatchedRoute(new HttpRequest { Verb = verb, Uri = uri });
        }

        /// <summary>
        /// For a pattern with no parameters, the whole match is stored under key "0", as the first
        /// row checks. A query string after ? is ignored.
        /// </summary>
        [Theory]
        [InlineData("doors", "doors", "0", "doors")]
        [InlineData("doors/id/12", "doors/id/:id", "id", "12")]
        [InlineData("/doors/id/12/status", "doors/id/:id/status", "id", "12")]
        [InlineData("departments/7", "/departments/{department_id}", "department_id", "7")]
        [InlineData("/online/v2/customfields/3?x=1", "/online/v2/customfields/{id:int}", "id", "3")]
        [InlineData("rollcallreports/4/details/9", "rollcallreports/:id/details/:itemid", "itemid", "9")]
        public async Task PathMatchesItsRouteWithItsParameters(string uri, string pattern, string key, string value)
        {
            var matched = Find(Verb.GET, uri);

            // The answer is the registered pattern itself, so it shows which route won.
            Assert.Equal(pattern, await ((RouteFunction)matched.Route).ProcessRouteFunction(matched));
            Assert.Equal(value, matched.UriParams[key]);
        }

        /// <summary>
        /// A path must match a pattern entirely: a longer path, a prefix before "doors" and an
        /// empty parameter segment all fail.
        /// </summary>
        [Theory]
        [InlineData("doors/unknown")]
        [InlineData("mydoors")]
        [InlineData("doors/id/")]
        public void PathMatchingNoRouteIsNull(string uri)
        {
            Assert.Null(Find(Verb.GET, uri));
        }

        [Fact]
        public void VerbPicksTheRouteAndBothSpellingsAreOne()
        {
            // The action was registered as Verb.Delete and is found with Verb.DELETE. Likewise,
            // Verb.Get finds the GET route, and POST finds none.
            Assert.IsType<RouteAction>(Find(Verb.DELETE, "/departments/7").Route);
            Assert.IsType<RouteFunction>(Find(Verb.Get, "/departments/7").Route);
            Assert.Null(Find(Verb.POST, "/departments/7"));
        }
    }
}
