/*
 * Builds SMS notifications. It adds a country code and a provider dictionary, set by its own With
 * methods and copied into the DTO by Fill, and checks that each number is a plus sign followed
 * only by digits.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Zalleren.Services.Notifications.Dtos;
using Zalleren.Services.Notifications.Exceptions;
using Zalleren.Services.Notifications.Interfaces;

namespace Zalleren.Services.Notifications.Builders;

public class SmsBuilder : BaseBuilder<SmsNotificationDto>, ISmsBuilder
{
    private string _countryCode;
    private Dictionary<string, string> _smsProvider;

    public SmsBuilder(INotificationService notificationService, IConfiguration configuration)
        : base(notificationService, configuration)
    {
    }

    public ISmsBuilder WithCountryCode(string countryCode) { _countryCode = countryCode; return this; }

    public ISmsBuilder WithSmsProvider(Dictionary<string, string> smsProvider) { _smsProvider = smsProvider; return this; }

    /// <summary>
    /// A phone number starts with exactly one country code ("+" and digits, e.g. +447700900123)
    /// and holds nothing but digits after it.
    /// </summary>
    protected override void ValidateRecipient(string recipient)
    {
        // A null value, a missing leading plus, or a second plus anywhere gives
        // MissingCountryCodeException; for example, "+44+77" fails here.
        if (recipient == null || !recipient.StartsWith("+") || recipient.Count(c => c == '+') != 1)
            throw new MissingCountryCodeException();
        // A lone "+" or any non-digit after it, such as "+44 7700", is invalid; char.IsDigit also
        // accepts other Unicode decimal digits.
        if (recipient.Length == 1 || !recipient.Skip(1).All(char.IsDigit))
            throw new InvalidRecipientException(recipient);
    }

    protected override void Fill(SmsNotificationDto notification)
    {
        // Both values are copied as they were set, even when null, because SendAsync does not
        // require them.
        notification.ToCountryCode = _countryCode;
        notification.Provider = _smsProvider;
    }
}
