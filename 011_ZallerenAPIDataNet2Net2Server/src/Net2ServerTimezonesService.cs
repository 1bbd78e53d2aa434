using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Core;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server;

public class Net2ServerTimezonesService : ITimezonesServiceLocal
{
    private readonly CancellationToken _abortToken;
    private readonly ISqlClient _sqlClient;
    private readonly ICurrentPrincipalService _currentPrincipal;

    public Net2ServerTimezonesService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
    {
        _abortToken = abortToken;
        _sqlClient = sqlClient;
        _currentPrincipal = currentPrincipal;
    }

    public async Task<IEnumerable<Timezone>> GetAllAsync()
    {
        return await _sqlClient.GetCollectionAsync<Timezone>(Timezones.GetAllTimezones, _abortToken);
    }

    public async Task<Timezone> GetByIdAsync(int id)
    {
        try
        {
            // A missing row surfaces as KeyNotFoundException and is translated into the service's
            // not-found exception.
            return await _sqlClient.GetSingleAsync<Timezone>(Timezones.GetTimezoneById, new Dictionary<string, object>
            {
                { "@Id", id }
            }, _abortToken);
        }
        catch (KeyNotFoundException)
        {
            throw new DataServiceDataNotFoundException();
        }
    }

    public async Task<CustomDayType> GetDayTypeAsync(int id)
    {
        try
        {
            return await _sqlClient.GetSingleAsync<CustomDayType>(Timezones.GetDayType, new Dictionary<string, object>
            {
                { "@CustomDayTypeID", id }
            }, _abortToken);
        }
        catch (KeyNotFoundException)
        {
            throw new DataServiceDataNotFoundException();
        }
    }

    public async Task<IEnumerable<CustomDayType>> GetDayTypesAsync()
    {
        return await _sqlClient.GetCollectionAsync<CustomDayType>(Timezones.GetDayTypes, _abortToken);
    }

    public async Task<TimezoneDetail> GetTimezoneDetailAsync(int id)
    {
        Timezone timezone = await GetByIdAsync(id);
        TimezoneDetail timezoneDetail = new TimezoneDetail
        {
            Id = timezone.Id,
            Name = timezone.Name
        };

        // The timezone is fetched first so that an unknown id fails as not found. Otherwise the
        // result would be an empty slot list.
        IEnumerable<Timeslot> timeslots = await _sqlClient.GetCollectionAsync<Timeslot>(Timezones.GetTimeslotsByTimezoneID, new Dictionary<string, object>()
        {
            { "@TimezoneId", id }
        }, _abortToken);
        timezoneDetail.Timeslots = timeslots.ToArray();

        return timezoneDetail;
    }

    public async Task<TimezoneDetail> AddAsync(TimezoneDetail timezone)
    {
        IDictionary<string, string[]> errorDictionary;

        try
        {
            // GetSingleAsync throws KeyNotFoundException when no row matches. Returning normally
            // therefore means the name is already taken.
            await _sqlClient.GetSingleAsync<object>(Timezones.GetTimezoneByName, new Dictionary<string, object>
            {
                { "@Name", timezone.Name }
            }, _abortToken);

            // Found a timezone
            errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorDuplicateTimezone" });
            throw new DataServiceDataValidationException(errorDictionary);
        }
        catch (KeyNotFoundException)
        {
            // Not found, no duplicate
        }

        int? id = _currentPrincipal.GetUserId();

        StringBuilder timeSlotValues = new StringBuilder();
        // A null timeslot list is replaced with an empty array, so the timezone is created with no
        // slots.
        if (timezone.Timeslots == null)
            timezone.Timeslots = new Timeslot[0];

        // Each slot becomes one XML element, for example StartTime "\'000000...\'" with DayID "3".
        // Every value is passed through SecurityElement.Escape so quotes and angle brackets cannot
        // break the attribute markup.
        foreach (Timeslot timeslot in timezone.Timeslots)
        {
            // Timeslot details contain strings encoded as '\'abc\'', so need to remotely escape them with '\\'abc\\'' when mixing them with constructed strings and the like.
            timeSlotValues.AppendFormat("<Timeslots StartTime=\"\\'{0}\\'\" EndTime=\"\\'{1}\\'\" DayID=\"{2}\"/>", SecurityElement.Escape("000000" + timeslot.StartTime), SecurityElement.Escape("000000" + timeslot.EndTime), SecurityElement.Escape(Convert.ToString(timeslot.DayID)));
        }

        var parameters = new Dictionary<string, object>
        {
            { "@Name", timezone.Name },
            { "@UserId", id },
            { "@TimeSlots", timeSlotValues.ToString() }
        };

        // Any failure of the insert is swallowed here. Success is judged only by whether a row
        // with this name can be read back afterwards.
        try
        {
            await _sqlClient.ExecuteNonQueryAsync(Timezones.AddTimezone, parameters, _abortToken);
        }
        catch (Exception ex)
        {
            var message = ex.Message;
            // We don't want to propagate an error, as we can just check if the row was actually created after the try. 
        }

        try
        {
            var timeZoneResult = await _sqlClient.GetSingleAsync<Timezone>(Timezones.GetTimezoneByName, new Dictionary<string, object>
            {
                { "@Name", timezone.Name }
            }, _abortToken);
            timezone.Id = timeZoneResult.Id;
            return timezone;
        }
        catch (KeyNotFoundException) // assume that we've caused a database error through bad input, so inform the user
        {
            errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorAddingTimezone" });
            throw new DataServiceDataValidationException(errorDictionary);
        }
    }

    public async Task RemoveAsync(int id)
    {
        // Ids 1 to 3 are fixed system timezones and can never be deleted. Zero and negative ids
        // are also refused here with the same error.
        if (id < 4) // <= 3 releases fixed timezones
        {
            var errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorSystemTimezone" });
            throw new DataServiceDataValidationException(errorDictionary);
        }

        // This throws DataServiceDataNotFoundException for an unknown id, so a missing timezone is
        // reported as not found rather than as deleted.
        await GetByIdAsync(id);

        // Lets make sure it's not in use first.
        try
        {
            // As with the name lookup, a returned row means something still references this
            // timezone, and only KeyNotFoundException lets the delete proceed.
            await _sqlClient.GetSingleAsync<object>(Timezones.IsTimezoneInUse, new Dictionary<string, object>
            {
                { "@ID", id }
            }, _abortToken);
            var errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorTimezoneBeingUsed" });
            throw new DataServiceDataValidationException(errorDictionary);
        }
        catch (KeyNotFoundException)
        {
            // Timezone isn't being used.
        }

        int? currUserId = _currentPrincipal.GetUserId();

        await _sqlClient.ExecuteNonQueryAsync(Timezones.DeleteTimezone, new Dictionary<string, object>
        {
            { "@ID", id },
            { "@UserID", currUserId }
        }, _abortToken);

        // Assume success if no error is thrown.
    }

    public async Task<TimezoneDetail> UpdateAsync(int id, TimezoneDetail timezone)
    {
        IDictionary<string, string[]> errorDictionary;
        Timezone storedTimezone = new Timezone();

        // Ids below 2 are rejected before any lookup. A null Id also passes this check, since a
        // lifted comparison with null is false, and is then dereferenced later.
        if (timezone.Id < 2)
        {
            // cannot update a timezone with an ID of less than 2
            errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorInvalidTimezoneId" });
            throw new DataServiceDataValidationException(errorDictionary);
        }

        if (!string.IsNullOrWhiteSpace(timezone.Name))
        {
            storedTimezone = await GetByIdAsync(timezone.Id.Value);

            // the name must not belong to another timezone
            bool isDuplicateName = false;
            // Every exception is swallowed, not just KeyNotFoundException, so a failed lookup is
            // treated as "no duplicate". A match on this timezone's own id is allowed, so the name
            // can be kept unchanged.
            try
            {
                Timezone existingTimezone = await _sqlClient.GetSingleAsync<Timezone>(Timezones.GetTimezoneByName, new Dictionary<string, object>
                {
                    { "@Name", timezone.Name }
                }, _abortToken);

                if (timezone.Id != existingTimezone.Id)
                {
                    isDuplicateName = true;
                }
            }
            catch
            {
            }

            if (isDuplicateName)
            {
                errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("object", new string[] { "errorInvalidTimezoneName" });
                throw new DataServiceDataValidationException(errorDictionary);
            }
        }

        // The name of timezone 2 may not change, but its timeslots can still be replaced.
        if (timezone.Id == 2) // special case - the name of this timezone cannot be changed
        {
            // storedTimezone is only loaded when a non-blank name was given. Otherwise it still
            // holds the empty Timezone created above; a null Name leaves the stored name unchanged.
            if (timezone.Name != null && !timezone.Name.Equals(storedTimezone.Name)) // invalid name for this timezone
            {
                errorDictionary = new Dictionary<string, string[]>();
                errorDictionary.Add("object", new string[] { "errorInvalidName" });
                throw new DataServiceDataValidationException(errorDictionary);
            }
        }

        int? id2 = _currentPrincipal.GetUserId();

        StringBuilder timeSlotValues = new StringBuilder();
        // Unlike AddAsync, there is no null guard here, so Timeslots must be supplied on update.
        foreach (Timeslot timeslot in timezone.Timeslots)
        {
            // Timeslot details contain strings encoded as '\'abc\'', so need to remotely escape them with '\\'abc\\'' when mixing them with constructed strings and the like.
            timeSlotValues.AppendFormat("<Timeslots StartTime=\"\\'{0}\\'\" EndTime=\"\\'{1}\\'\" DayID=\"{2}\"/>", SecurityElement.Escape("000000" + timeslot.StartTime), SecurityElement.Escape("000000" + timeslot.EndTime), SecurityElement.Escape(Convert.ToString(timeslot.DayID)));
        }

        if (timezone.Id != id)
        {
            errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorInvalidTimezoneId" });
            throw new DataServiceDataValidationException(errorDictionary);
        }

        try
        {
            // The caller's user id must be present, because .Value throws when GetUserId returns
            // null. Any failure is reported as errorUpdatingTimezone.
            AccessLevelManager.UpdateTimezone(timezone.Id.Value, timezone.Name, timeSlotValues.ToString(), id2.Value);
        }
        catch (Exception)
        {
            errorDictionary = new Dictionary<string, string[]>();
            errorDictionary.Add("object", new string[] { "errorUpdatingTimezone" });
            throw new DataServiceDataValidationException(errorDictionary);
        }

        // The result is re-read using the route id, which was checked above to match timezone.Id,
        // the value validated and written above.
        return await GetTimezoneDetailAsync(id);
    }
}
