/*
 * Holds a remoting message's properties as a serializable IMessage and rebuilds remoting call and
 * response objects from them after transport. Properties are copied in from an IMessage or a
 * SerializationInfo, written out entry by entry in GetObjectData, and can be turned into a Header
 * array. The two conversion methods walk the properties and replace nested PaxSerialisor values,
 * held directly or inside arrays, with call or response objects. They then build the outer
 * MethodCall, ConstructionCall or MethodResponse from the rebuilt properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;

namespace Zalleren.Remoting.Channel
{	
	[Serializable]
	class PaxSerialisor : IMessage, ISerializable
	{
		/// <summary>
		/// Keys are unique, so Add in the constructors throws ArgumentException on a duplicate
		/// name.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, object> m_Properties;		
		
		public PaxSerialisor()
		{
			m_Properties = new System.Collections.Generic.Dictionary<string, object>();			
		}
		
		/// <summary>
		/// Deserialisation constructor that turns each SerializationInfo entry back into a
		/// property, mirroring GetObjectData.
		/// </summary>
		public PaxSerialisor(SerializationInfo info, StreamingContext context): this()
		{
			SerializationInfoEnumerator enu = info.GetEnumerator();
			while (enu.MoveNext())
			{
				m_Properties.Add(enu.Name, enu.Value);	
			}
		}
		
		public PaxSerialisor(System.Runtime.Remoting.Messaging.IMessage msg): this()
		{
			IDictionaryEnumerator iDictionaryEnumerator = msg.Properties.GetEnumerator();
			// Keys must be strings, otherwise the cast throws InvalidCastException.
			if (iDictionaryEnumerator != null)
			{
				while (iDictionaryEnumerator.MoveNext())
				{
					m_Properties.Add((string)iDictionaryEnumerator.Key, iDictionaryEnumerator.Value);
				}
			}
			else
			{
				foreach (string key in msg.Properties.Keys)
				{
					m_Properties.Add (key, msg.Properties[key]);
				}
			}	
		}
		
		public System.Runtime.Remoting.Messaging.Header[] ToHeaders ()
		{
			int  i = 0;
			// The array is sized to Count and filled in the dictionary's enumeration order.
			System.Runtime.Remoting.Messaging.Header[] headerArray = new System.Runtime.Remoting.Messaging.Header[m_Properties.Count];
			
			foreach (KeyValuePair<string, object> kvp in m_Properties)
			{
				headerArray[i++] = new Header(kvp.Key, kvp.Value);		
			}
			
			return headerArray;
		}

		public MethodCall ConvertMessagePropertiesToMethodCall ()
		{
			 PaxSerialisor paxMessage = new PaxSerialisor ();
			
			IDictionaryEnumerator iDictionaryEnumerator = this.Properties.GetEnumerator ();
			
			while (iDictionaryEnumerator.MoveNext())
			{
				object propertyValue;
				System.Type type;
				
				// Null values are copied as they are, which also avoids calling GetType on null.
				if ((propertyValue = iDictionaryEnumerator.Value) == null)
				{
					paxMessage.Properties [(string)iDictionaryEnumerator.Key] = propertyValue;
					continue;
				}
				type = iDictionaryEnumerator.Value.GetType ();
				if (type == typeof(PaxSerialisor))
				{
					// A nested message whose "__MethodName" is ".ctor" becomes a ConstructionCall.
					// A missing name reads as null through IDictionary, so it becomes a
					// MethodCall.
					if ((string)((PaxSerialisor)iDictionaryEnumerator.Value).Properties ["__MethodName"] == ".ctor")
						propertyValue = new ConstructionCall ((PaxSerialisor)iDictionaryEnumerator.Value);
					else
						propertyValue = new MethodCall ((PaxSerialisor)iDictionaryEnumerator.Value);
				}
				else if (type.IsArray)
				{
					Array elements = (Array)iDictionaryEnumerator.Value;
					for (int i = 0; i < elements.Length; i++)
					{
						object element = elements.GetValue (i);
						if (element != null && element.GetType () == typeof(PaxSerialisor))
						{
							// The recursion replaces elements inside the original array, so this
							// object's own property value is changed in place.
							elements.SetValue (((PaxSerialisor)element).ConvertMessagePropertiesToMethodCall (), i);
						}
					}
					propertyValue = iDictionaryEnumerator.Value;
				}
				paxMessage.Properties [(string)iDictionaryEnumerator.Key] = propertyValue;
			}
			
			// The outer call type is chosen by the same ".ctor" rule as the nested ones.
			if ((string)paxMessage.Properties ["__MethodName"] == ".ctor")
				return new ConstructionCall (paxMessage);

			return new MethodCall (paxMessage);
		}	
		
		public MethodResponse ConvertMessagePropertiesToMethodResponse (IMethodCallMessage mc)
		{
			 PaxSerialisor requestMessageAsPaxMessage = new PaxSerialisor ();
			
			IDictionaryEnumerator iDictionaryEnumerator = this.Properties.GetEnumerator ();
			
			while (iDictionaryEnumerator.MoveNext())
			{
				object propertyValue;
				System.Type type;
				
				if ((propertyValue = iDictionaryEnumerator.Value) == null)
				{
					requestMessageAsPaxMessage.Properties [(string)iDictionaryEnumerator.Key] = propertyValue;
					continue;
				}
				type = iDictionaryEnumerator.Value.GetType ();
				if (type == typeof(PaxSerialisor))
				{
					PaxSerialisor ps =(PaxSerialisor)iDictionaryEnumerator.Value;
					// A nested message named "RemotingServices-invoke" becomes a
					// ConstructionResponse bound to mc. Any other nested message becomes a
					// MethodCall built from its headers.
					if ((string)ps.Properties ["__MethodName"] == "RemotingServices-invoke")
					{
						propertyValue = new ConstructionResponse (ps.ToHeaders (), mc);
					}					
					else
					{
						propertyValue = new MethodCall (ps.ToHeaders ());
					}
				}
				else if (type.IsArray)
				{
					Array elements = (Array)iDictionaryEnumerator.Value;
					for (int i = 0; i < elements.Length; i++)
					{
						object element = elements.GetValue (i);
						if (element != null && element.GetType () == typeof(PaxSerialisor))
						{
							// The recursive result placed in the array is a MethodResponse, and
							// the array is changed in place.
							elements.SetValue (((PaxSerialisor)element).ConvertMessagePropertiesToMethodResponse (mc), i);
						}
					}
					propertyValue = iDictionaryEnumerator.Value;
				}

				requestMessageAsPaxMessage.Properties [(string)iDictionaryEnumerator.Key] = propertyValue;
			}

			// The outer result is always a MethodResponse built from the rebuilt headers and the
			// originating call.
			return new MethodResponse (requestMessageAsPaxMessage.ToHeaders (), mc);
		}
				
		#region IMessage Members
		
		/// <summary>
		/// Returns the backing dictionary itself, so writes through it change this message.
		/// </summary>
		public IDictionary Properties
		{
			get 
			{
				return m_Properties;	
			}
		}

		#endregion
		
		#region ISerializable Members
		
		/// <summary>
		/// Adds one entry per property. Dictionary keys are unique, so AddValue never sees a
		/// duplicate name.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Dictionary<string, object>.Enumerator iEnumerator = m_Properties.GetEnumerator();
			while(iEnumerator.MoveNext())
			{
				info.AddValue(iEnumerator.Current.Key, iEnumerator.Current.Value);
			}
		}
				
		#endregion
	}
}
