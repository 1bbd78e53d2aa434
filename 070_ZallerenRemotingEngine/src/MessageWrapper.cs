/*
 * Carries a remoting message's properties in a plain string-keyed dictionary and turns them back
 * into remoting objects. The IMessage constructor copies every property, and ToHeaders turns the
 * dictionary into a Header array. The two Convert methods build a fresh wrapper and replace each
 * nested MessageWrapper value, whether held directly or inside an array, with a rebuilt call or
 * response object. They then create the final MethodCall, ConstructionCall or MethodResponse from
 * that wrapper. Properties exposes the live dictionary, which is how the Convert methods fill the
 * new wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace Zalleren.Remoting.Engine
{
  /// <summary>
  /// http://msdn.microsoft.com/en-us/library/universal/bb643215%28v=PROT.10%29.aspx
  /// Implementation of message wrapper as detailed in the above link. Work around
  /// to serialize messages in a way that we can transmit.
  /// </summary>
  public class MessageWrapper : IMessage
  {
    /// <summary>
    /// A string dictionary object to hold the properties 
    /// of the serialized message
    /// </summary>
    private Dictionary<string, object> m_Properties;

    /// <summary>
    /// Default constructor for the message wrapper class.
    /// </summary>
    public MessageWrapper()
      : base()
    {
      m_Properties = new Dictionary<string, object>();
    }

    /// <summary>
    /// Constructor that takes an IMessage object as a parameter.
    /// </summary>
    public MessageWrapper(IMessage msg)
      : this()
    {
      IDictionaryEnumerator enumerator = msg.Properties.GetEnumerator();
      if (enumerator != null)
      {
        while (enumerator.MoveNext())
        {
          // Keys are cast to string, so a non-string key throws, and Add throws if a key repeats.
          m_Properties.Add((string)enumerator.Key, enumerator.Value);
        }
      }
      else
      {
        // Fallback used only when the property dictionary returns a null enumerator.
        foreach (string key in msg.Properties.Keys)
        {
          m_Properties.Add(key, msg.Properties[key]);
        }
      }
    }

    /// <summary>
    /// Creates a header array containing the message properties.
    /// </summary>
    public Header[] ToHeaders()
    {
      IEnumerator<KeyValuePair<string, object>> enumerator = m_Properties.GetEnumerator();
      // One header per property, in the dictionary's enumeration order, with the key as the header
      // name.
      Header[] headers = new Header[m_Properties.Count];
      int i = 0;

      while (enumerator.MoveNext())
      {
        headers[i++] = new Header(enumerator.Current.Key, enumerator.Current.Value);
      }
      return headers;
    }

    [CLSCompliant(false)]
    public MethodCall ConvertMessagePropertiesToMethodCall()
    {
      MessageWrapper newMessageWrapper = new MessageWrapper();

      IDictionaryEnumerator messageProps = this.Properties.GetEnumerator();

      while (messageProps.MoveNext())
      {
        object propertyValue = messageProps.Value;

        if (propertyValue != null)
        {
          Type type = messageProps.Value.GetType();

          // The exact-type comparison means a subclass of MessageWrapper is copied unchanged
          // rather than converted.
          if (type == typeof(MessageWrapper))
          {
            // Reading a missing __TypeName through the non-generic IDictionary indexer yields
            // null, so a nested wrapper without it becomes a MethodCall.
            if ((string)(((MessageWrapper)messageProps.Value).Properties["__TypeName"]) == "System.Runtime.Remoting.Messaging.ConstructionCall")
              propertyValue = new ConstructionCall((MessageWrapper)messageProps.Value);
            else
              propertyValue = new MethodCall((MessageWrapper)messageProps.Value);
          }
          else if (type.IsArray)
          {
            //handle incoming object[] params
            Array elements = (Array)messageProps.Value;
            // Array elements are converted in place, so the original array in this wrapper's
            // properties is changed too. A null element is left as it is.
            for (int index = 0; index < elements.Length; index++)
            {
              object element = elements.GetValue(index);
              if (element != null && element.GetType() == typeof(MessageWrapper))
              {
                elements.SetValue(((MessageWrapper)element).ConvertMessagePropertiesToMethodCall(), index);
              }
            }
            propertyValue = messageProps.Value;
          }
          // Values that are neither wrappers nor arrays are copied unchanged under the same key.
          newMessageWrapper.Properties[messageProps.Key] = propertyValue;
        }
        else
          newMessageWrapper.Properties[messageProps.Key] = propertyValue;
      }

      // The same __TypeName test decides the type of the object returned for this wrapper itself.
      if ((string)newMessageWrapper.Properties["__TypeName"] == "System.Runtime.Remoting.Messaging.ConstructionCall")
        return new ConstructionCall(newMessageWrapper);
      else
        return new MethodCall(newMessageWrapper);
    }

    [CLSCompliant(false)]
    public MethodResponse ConvertMessagePropertiesToMethodResponse(MethodCall mc)
    {
      MessageWrapper newMessageWrapper = new MessageWrapper();

      IDictionaryEnumerator messageProps = this.Properties.GetEnumerator();

      while (messageProps.MoveNext())
      {
        object propertyValue = messageProps.Value;

        if (propertyValue != null)
        {
          Type type = messageProps.Value.GetType();

          if (type == typeof(MessageWrapper))
          {
            MessageWrapper msg = (MessageWrapper)messageProps.Value;

            // A nested ConstructionResponse is rebuilt from its headers and tied to the given
            // call; any other nested wrapper becomes a MethodCall built from its headers.
            if ((string)msg.Properties["__TypeName"] == "System.Runtime.Remoting.Messaging.ConstructionResponse")
              propertyValue = new ConstructionResponse(msg.ToHeaders(), mc);
            else
              propertyValue = new MethodCall(msg.ToHeaders());
          }
          else if (type.IsArray)
          {
            //handle incoming object[] params
            Array elements = (Array)messageProps.Value;
            for (int index = 0; index < elements.Length; index++)
            {
              object element = elements.GetValue(index);
              if (element != null && element.GetType() == typeof(MessageWrapper))
              {
                // Array elements are converted in place, with the same call passed down to each.
                elements.SetValue(((MessageWrapper)element).ConvertMessagePropertiesToMethodResponse(mc), index);
              }
            }
            propertyValue = messageProps.Value;
          }
          newMessageWrapper.Properties[messageProps.Key] = propertyValue;
        }
        else
          newMessageWrapper.Properties[messageProps.Key] = propertyValue;
      }

      // The response takes every converted property as a header and is linked to the supplied
      // call.
      return new MethodResponse(newMessageWrapper.ToHeaders(), mc);
    }

    #region Properties

    /// <summary>
    /// Returns the underlying dictionary itself, not a copy, so writes through it change this
    /// wrapper.
    /// </summary>
    public System.Collections.IDictionary Properties
    {
      get { return this.m_Properties; }
    }

    #endregion Properties
  }
}
