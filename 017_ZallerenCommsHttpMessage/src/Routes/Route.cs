/*
 * Route kinds differ in whether the handler returns a body and whether it takes a deserialized
 * request body; each kind carries the Type used for that serialization.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Zalleren.Comms.HttpMessage.Routes
{
    public abstract class Route
    {
        /// <summary>
        /// The internal constructor keeps subclasses inside this assembly, which bounds the kinds
        /// the processor has to test for.
        /// </summary>
        internal Route() { }
        
        public Regex RegExMatcher { get; set; }
        public Verb Verb { get; set; }
    }

    public class RouteFunction : Route
    {
        public Func<MatchedRoute, Task<object>> ProcessRouteFunction { get; set; }
        /// <summary>
        /// Set only by RouteTable, from the generic argument of the registration method.
        /// </summary>
        public Type TResponseBody { get; internal set; }
    }

    public class RouteFunctionParam : Route
    {
        public Func<MatchedRoute, object, Task<object>> ProcessRouteFunction
        {
            get;
            set;
        }
        
        public Type TResponseBody { get; internal set; }
        public Type TRequestBody { get; internal set; }
    }

    public class RouteAction : Route
    {
        public Func<MatchedRoute, Task> ProcessRouteAction { get; set; }
    }

    public class RouteActionParam : Route
    {
        public Func<MatchedRoute, object, Task> ProcessRouteAction
        {
            get;
            set;
        }

        public Type TRequestBody { get; internal set; }
    }
}
