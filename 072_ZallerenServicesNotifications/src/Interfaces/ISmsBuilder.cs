/*
 * Extends IBuilder with SMS options, each returning the builder so that calls can be chained.
 */
using System.Collections.Generic;

namespace Zalleren.Services.Notifications.Interfaces
{
    public interface ISmsBuilder : IBuilder
    {
        ISmsBuilder WithCountryCode(string countryCode);
        ISmsBuilder WithSmsProvider(Dictionary<string, string> smsProvider);
    }
}
