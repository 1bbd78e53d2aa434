using System;
using System.Collections.Generic;

namespace Zalleren.APIData;

/// <summary>
/// Base for an exception encountered when interacting
/// within one of the data services.
/// </summary>
public class DataServiceException : Exception
{
    /// <summary>
    /// default constructor
    /// </summary>
    protected DataServiceException()
    {
    }

    /// <summary>
    /// throw with a message
    /// </summary>
    /// <param name="message">reason for thrown exception</param>
    public DataServiceException(string message) : base(message)
    {
    }

    /// <summary>
    /// throw with a message and inner exception for context
    /// </summary>
    /// <param name="message">reason for thrown exception</param>
    /// <param name="innerException">exception that caused this one</param>
    public DataServiceException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// When an API service fails to find data when it was expected.
/// </summary>
public class DataServiceDataNotFoundException : DataServiceException
{
    /// <summary>
    /// default constructor
    /// </summary>
    public DataServiceDataNotFoundException()
    {
    }
}

/// <summary>
/// When a client does not have the credentials for the resource it is trying to access.
/// </summary>
public class DataServiceUnauthorizedException : DataServiceException
{
    /// <summary>
    /// default constructor
    /// </summary>
    public DataServiceUnauthorizedException()
    {
    }
}

/// <summary>
/// When an API service rejects input data due to validation errors.
/// </summary>
public class DataServiceDataValidationException : DataServiceException
{
    /// <summary>
    /// the set of validation errors for the input data, if any
    /// </summary>
    public IDictionary<string, string[]> ValidationErrors { get; }

    /// <summary>
    /// constructor with validation errors
    /// </summary>
    /// <param name="validationErrors">validation errors for the input data</param>
    public DataServiceDataValidationException(IDictionary<string, string[]> validationErrors) : base()
    {
        // The dictionary is kept as passed, not copied, so later changes by the caller show
        // through ValidationErrors, and a null argument leaves the property null. Each key names
        // an input field and maps to that field's messages. The parameterless base constructor is
        // used, so Message holds only the default exception text, with none of these errors in it.
        ValidationErrors = validationErrors;
    }
}

/// <summary>
/// When an input value conflicts with an existing one.
/// </summary>
public class DataServiceDataConflictException : DataServiceException
{
    /// <summary>
    /// default constructor
    /// </summary>
    public DataServiceDataConflictException()
    {
    }
}
