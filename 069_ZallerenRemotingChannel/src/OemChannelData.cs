/*
 * Keeps the channel data for a remoting channel: a list of unique channel URIs and a string-keyed
 * property bag reached through the object indexer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;

namespace Zalleren.Remoting.Channel
{
  public class OemChannelData : IChannelDataStore
  {
    private readonly Dictionary<string, object> _props;
    private readonly List<string> _uris;

    public OemChannelData()
    {
      _props = new Dictionary<string, object>();
      _uris = new List<string>();
    }

    public void AddUri(string nextUri)
    {
      if (!_uris.Contains(nextUri))
        _uris.Add(nextUri);
    }

    public string[] ChannelUris => _uris.ToArray();

    /// <summary>
    /// Keys are cast to string, so a non-string key throws InvalidCastException, and reading an
    /// absent key throws KeyNotFoundException.
    /// </summary>
    public object this[object key]
    {
      get => _props[(string)key];
      set => _props[(string)key] = value;
    }
  }

}
