/// <summary>
/// Declares contracts only, with no behaviour: a mutable pair of ints, plus interfaces for
/// messaging. These cover one-way senders and processors, request-response clients and processors,
/// a factory returning senders by string id, a cancellable runnable, a serializer over strings or
/// streams, and service context as string key-value stores.
/// </summary>
internal struct ValuePair
{
    public int First;
    public int Second;
}

namespace Zalleren.Comms
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using ProtoBuf;
    public interface ICommsExceptionHandler
    {
        bool HandleException(CommsException ex);
    }
    /// <summary>
    /// The in modifier makes this contravariant, so a processor of a base message type can stand in
    /// for one of a derived type.
    /// </summary>
    public interface IMessageProcessor<in TMessage>
    {
        Task ProcessMessageAsync(TMessage message);
    }
    public interface IMessageResponseClient<TMessage, TResponse>
    {
        Task<TResponse> SendMessageAsync(TMessage message);
    }
    /// <summary>
    /// Only the message type is contravariant; the response type stays invariant because it is
    /// returned inside Task.
    /// </summary>
    public interface IMessageResponseProcessor<in TMessage, TResponse>
    {
        Task<TResponse> ProcessMessageAsync(TMessage message);
    }
    public interface IMessageSenderFactory<TMessage>
    {
        IMessageSender<TMessage> GetMessageSender(string messageSenderId);
    }
    public interface IMessageSender<TMessage>
    {
        Task SendMessageAsync(TMessage message);
    }
    public interface IRunnable
    {
        Task RunAsync(CancellationToken cancellationToken);
    }
    /// <summary>
    /// The runtime Type overloads work on strings only; streams have just the generic forms.
    /// </summary>
    public interface ISerializer
    {
        string SerializeObject<T>(T value);
        void SerializeObject<T>(Stream stream, T value);
        string SerializeObject(object value, Type type);
        T DeserializeObject<T>(string value);
        T DeserializeObject<T>(Stream stream);
        object DeserializeObject(string value, Type type);
    }
    public interface IServiceContextCreator
    {
        void CreateContextStore(IDictionary<string, string> store);
    }
    public interface IServiceContextProvider
    {
        string GetValue(string key);
    }
}
