/*
 * Serves timezone and custom day type requests from an in-memory MockDataStore shared through the
 * MockService base, awaiting Datastore.Latency to mimic a remote call. A lookup whose id matches
 * nothing throws DataServiceDataNotFoundException, and a name already in use throws
 * DataServiceDataValidationException from NameValid. GetByIdAsync, RemoveAsync and UpdateAsync all
 * go through GetTimezoneDetailAsync, so they share its existence check and delay.
 */
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockTimezonesService : MockService, ITimezonesService
    {
        public MockTimezonesService(MockDataStore datastore) : base(datastore)
        {
        }

        #region Private Methods

        /// <summary>
        /// Never returns false: a duplicate name throws with the single key NAME_EXISTS, so callers
        /// call it for the throw alone.
        /// </summary>
        private bool NameValid(string name)
        {
            if (Datastore.TimezoneDetails.Any(a => a.Name == name))
            {
                var errors = new Dictionary<string, string[]>();
                errors.Add("NAME_EXISTS", new[] { "The timezone name is already in use." });

                throw new DataServiceDataValidationException(errors);
            }
            return true;
        }

        #endregion

        #region ITimezonesService Methods

        /// <summary>Asynchronous AddAsync method.</summary>
        public async Task<TimezoneDetail> AddAsync(TimezoneDetail timezone)
        {
            NameValid(timezone.Name);
            // The new Id is one above the current maximum, so ids 1, 2 and 5 give 6; Max throws on
            // an empty sequence, so the store must already hold a timezone.
            timezone.Id = Datastore.TimezoneDetails.Max(d => d.Id) + 1;
            Datastore.TimezoneDetails.Add(timezone);
            // Whatever timeslots the caller supplied are replaced with an empty array after the
            // entry is added.
            timezone.Timeslots = new Timeslot[] { };
            await Task.Delay(Datastore.Latency);

            return await Task.FromResult(timezone);
        }

        /// <summary>Asynchronous GetAllAsync method.</summary>
        public async Task<IEnumerable<Timezone>> GetAllAsync()
        {
            // Each detail is projected to a Timezone carrying only Id and Name, so timeslots are
            // left out of the list.
            var timezones = new List<Timezone>();
            foreach (var timezone in Datastore.TimezoneDetails)
            {
                timezones.Add(new Timezone
                {
                    Id = timezone.Id,
                    Name = timezone.Name,
                });
            }
            await Task.Delay(Datastore.Latency);

            return await Task.FromResult(timezones);
        }

        /// <summary>Asynchronous GetByIdAsync method.</summary>
        public async Task<Timezone> GetByIdAsync(int id)
        {
            // GetTimezoneDetailAsync repeats this check and its own delay, so this call waits for
            // the latency twice.
            if (Datastore.TimezoneDetails.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            var entity = await GetTimezoneDetailAsync(id);
            await Task.Delay(Datastore.Latency);
            var timezone = new Timezone
            {
                Id = entity.Id,
                Name = entity.Name,
            };

            return await Task.FromResult(timezone);
        }

        /// <summary>Asynchronous GetDayTypeAsync method.</summary>
        public async Task<CustomDayType> GetDayTypeAsync(int id)
        {
            // Day types live in Datastore.CustomDayType, separate from the timezone details.
            if (Datastore.CustomDayType.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // SingleOrDefault throws InvalidOperationException if two day types share the id.
            return await Task.FromResult(Datastore.CustomDayType.SingleOrDefault(u => u.Id.Equals(id)));
        }

        /// <summary>Asynchronous GetDayTypesAsync method.</summary>
        public async Task<IEnumerable<CustomDayType>> GetDayTypesAsync()
        {
            await Task.Delay(Datastore.Latency);

            return await Task.FromResult(Datastore.CustomDayType);
        }

        /// <summary>Asynchronous GetTimezoneDetailAsync method.</summary>
        public async Task<TimezoneDetail> GetTimezoneDetailAsync(int id)
        {
            if (!Datastore.TimezoneDetails.Any(d => d.Id == id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // SingleOrDefault throws InvalidOperationException if two details share the id.
            return await Task.FromResult(Datastore.TimezoneDetails.SingleOrDefault(u => u.Id.Equals(id)));
        }

        /// <summary>Asynchronous RemoveAsync method.</summary>
        public async Task RemoveAsync(int id)
        {
            var timezone = await GetTimezoneDetailAsync(id);
            // Removes the stored object returned by the lookup; a missing id has already thrown
            // there.
            Datastore.TimezoneDetails.Remove(timezone);
        }

        /// <summary>Asynchronous UpdateAsync method.</summary>
        public async Task<TimezoneDetail> UpdateAsync(int id, TimezoneDetail timezone)
        {
            // Keeping the timezone's own name skips the duplicate check, which would otherwise
            // match the timezone itself.
            if (!Datastore.TimezoneDetails.Any(d => d.Id == id && d.Name == timezone.Name)) { NameValid(timezone.Name); }
            // Confirms the entry exists before removal, so a missing id throws without touching
            // the store.
            await GetTimezoneDetailAsync(id);
            await RemoveAsync(id);
            // The replacement is appended at the end and keeps whatever Id the argument carries;
            // the id parameter only picks the entry removed.
            Datastore.TimezoneDetails.Add(timezone);

            return timezone;
        }

        #endregion
    }
}
