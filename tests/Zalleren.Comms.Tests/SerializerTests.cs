using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProtoBuf;
using Xunit;

namespace Zalleren.Comms.Tests
{
    [ProtoContract]
    public class Reading
    {
        [ProtoMember(1)] public int Id { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
    }

    public class SerializerTests
    {
        private readonly JsonSerializer _json = new JsonSerializer(new Newtonsoft.Json.JsonSerializer());

        [Fact]
        public void JsonRoundTripsThroughStringAndType()
        {
            var text = _json.SerializeObject(new Reading { Id = 7, Name = "door" });
            var back = _json.DeserializeObject<Reading>(text);
            Assert.Equal(7, back.Id);
            Assert.Equal("door", ((Reading)_json.DeserializeObject(_json.SerializeObject(back, typeof(Reading)), typeof(Reading))).Name);
        }

        [Fact]
        public void JsonThatDoesNotFitTheTypeIsASerializationException()
        {
            var ex = Assert.Throws<SerializationException>(() => _json.DeserializeObject<List<int>>("{\"Id\":1}"));
            Assert.IsAssignableFrom<CommsException>(ex);
        }

        [Fact]
        public void MalformedJsonIsASerializationException()
        {
            Assert.Throws<SerializationException>(() => _json.DeserializeObject<Reading>("{\"Id\":1,"));
            Assert.Throws<SerializationException>(() => _json.DeserializeObject("{\"Id\" 1}", typeof(Reading)));
        }

        [Fact]
        public void JsonTextStartsWithTheJson()
        {
            Assert.Equal("{\"Id\":7,\"Name\":\"door\"}", _json.SerializeObject(new Reading { Id = 7, Name = "door" }));
        }

        [Fact]
        public void ProtoBufRoundTripsThroughAStream()
        {
            var serializer = new ProtoBufSerializer();
            var stream = new MemoryStream();
            serializer.SerializeObject(stream, new Reading { Id = 3, Name = "reader" });
            stream.Position = 0;
            Assert.Equal("reader", serializer.DeserializeObject<Reading>(stream).Name);
        }

        [Fact]
        public async Task ServiceContextValuesBelongToTheFlowThatCreatedThem()
        {
            var context = new ServiceContext();
            string seenInside = null;
            await Task.Run(() =>
            {
                context.CreateContextStore(new Dictionary<string, string> { ["user"] = "42" });
                seenInside = context.GetValue("user");
            });
            Assert.Equal("42", seenInside);
            Assert.Null(context.GetValue("user"));
        }

        [Fact]
        public async Task ActionProcessorFailureComesBackAsAFaultedTask()
        {
            var processor = new MessageProcessorAction<string>((System.Action<string>)(m => throw new InvalidDataException(m)));
            var task = processor.ProcessMessageAsync("bad");
            await Assert.ThrowsAsync<InvalidDataException>(() => task);
        }
    }
}
