/*
 * Equality comparer for key/value pairs: under the NotificationType key, values compare as parsed
 * NotificationTypes members; under any other key, pairs match only when keys and values are equal.
 */
namespace Zalleren.Net2.LocalWebApi.Events;

using System;

using System.Collections.Generic;

using Zalleren.APIData.Net2.Notifications;

public class NotificationTypeComparer : IEqualityComparer<KeyValuePair<string, object>>
{
  public bool Equals(KeyValuePair<string, object> x, KeyValuePair<string, object> y)
  {
    if (x.Key == nameof(NotificationType))
    {
      // Parsing each value's text lets an enum value, its name or its numeric string match; if
      // either fails to parse, the pair is unequal.
      if (Enum.TryParse(x.Value.ToString(), out NotificationTypes t1) && Enum.TryParse(y.Value.ToString(), out NotificationTypes t2))
      {
        return t1 == t2;
      }
      else
      {
        return false;
      }
    }
    else if (x.Key == y.Key)
    {
      return object.Equals(x.Value, y.Value);
    }
    else
    {
      return false;
    }
  }

  public int GetHashCode(KeyValuePair<string, object> obj)
  {
    int hashKey = obj.Key.GetHashCode();
    int hashValue = obj.Value.GetHashCode();
    return hashKey ^ hashValue;
  }
}
