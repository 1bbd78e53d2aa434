/*
 * Runs RouteTableMessageProcessor over a small table with one PUT route and one DELETE route. The
 * PUT route reads its id, its deserialised body and a context value; the DELETE route always
 * throws. The tests check the serialised answer and its headers, the not-found response, and how
 * an IRouteExceptionHandler can either answer a failure or let it propagate.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using Zalleren.Comms.HttpMessage.Routes;

namespace Zalleren.Comms.HttpMessage.Tests
{
    public class RouteTableMessageProcessorTests
    {
        public class Door
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        private readonly JsonSerializer _serializer = new JsonSerializer(new Newtonsoft.Json.JsonSerializer());
        /// <summary>
        /// Shared between the processor and the PUT route, which reads the tenant value from it
        /// during the call.
        /// </summary>
        private readonly ServiceContext _context = new ServiceContext();

        private RouteTableMessageProcessor Processor(IRouteExceptionHandler handler)
        {
            var table = new RouteTable();
            // The body arrives as a Door because of the second type argument, and int.Parse
            // expects a numeric id segment.
            table.AddRouteFunction<Door, Door>(Verb.PUT, "doors/:id", (m, body) =>
                Task.FromResult<object>(new Door { Id = int.Parse(m.UriParams["id"]), Name = ((Door)body).Name + " " + _context.GetValue("tenant") }));
            table.AddRouteAction(Verb.DELETE, "doors/:id", m => throw new TimeoutException());
            return new RouteTableMessageProcessor(_serializer, table, _context, handler);
        }

        [Fact]
        public async Task RequestIsAnsweredWithTheSerializedResult()
        {
            // Processor(null) runs with no exception handler.
            var response = await Processor(null).ProcessMessageAsync(new HttpRequest
            {
                Verb = Verb.PUT, Uri = "/doors/4", Body = "{\"Name\":\"Front\"}",
                Headers = new Dictionary<string, string> { { "tenant", "site1" } }
            });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var door = _serializer.DeserializeObject<Door>(response.Body);
            Assert.Equal(4, door.Id);
            // The tenant header sent with the request could be read through the context while the
            // route ran, which gives "Front site1".
            Assert.Equal("Front site1", door.Name);
            // The processor sets KeepHttpConnectionAlive to "false" on this response.
            Assert.Equal("false", response.Headers["KeepHttpConnectionAlive"]);
        }

        [Fact]
        public async Task UnknownPathIsNotFound()
        {
            // Only PUT and DELETE are registered for doors/:id, so a GET is answered with a 404
            // response instead of an exception.
            var response = await Processor(null).ProcessMessageAsync(new HttpRequest { Verb = Verb.GET, Uri = "doors/4" });

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public async Task ExceptionHandlerTurnsAFailureIntoAResponse()
        {
            // Answers only TimeoutException; returning null means the handler declines.
            var handler = new FuncRouteExceptionHandler((source, ex) =>
                ex is TimeoutException ? new HttpResponse { StatusCode = HttpStatusCode.RequestTimeout } : null);

            var response = await Processor(handler).ProcessMessageAsync(new HttpRequest { Verb = Verb.DELETE, Uri = "doors/4" });

            Assert.Equal(HttpStatusCode.RequestTimeout, response.StatusCode);
        }

        [Fact]
        public async Task FailureIsRethrownWhenNoHandlerAnswers()
        {
            var handler = new FuncRouteExceptionHandler((source, ex) => null);

            // When the handler declines, the route's own TimeoutException reaches the caller with
            // its type unchanged.
            await Assert.ThrowsAsync<TimeoutException>(() =>
                Processor(handler).ProcessMessageAsync(new HttpRequest { Verb = Verb.DELETE, Uri = "doors/4" }));
        }
    }
}
