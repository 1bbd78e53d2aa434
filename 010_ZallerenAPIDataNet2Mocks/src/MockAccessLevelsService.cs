/*
 * Serves access levels from an in-memory MockDataStore that other mock services also use, and
 * waits Datastore.Latency before answering to imitate a remote call. Single-entry lookups go
 * through GetAccessLevelDetailAsync, which throws DataServiceDataNotFoundException when no entry
 * has the id, and GetByIdAsync and the write methods build on it. Adding and renaming run
 * NameValid, so a duplicate name fails with DataServiceDataValidationException, and low ids are
 * rejected before any change. Entries are stored by reference, so objects handed in or returned
 * stay linked to the store.
 */
using Zalleren.APIData;
using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockAccessLevelsService : MockService, IAccessLevelsService
    {
        public MockAccessLevelsService(MockDataStore datastore) : base(datastore) { }

        public async Task<IEnumerable<AccessLevel>> GetAllAsync()
        {
            await Task.Delay(Datastore.Latency);
            // Projects each detail into a new AccessLevel carrying only Id and Name, and ToList
            // fixes the result so later store changes do not alter it.
            return Datastore.AccessLevelDetails.Select(al => new AccessLevel() { Id=al.Id, Name=al.Name }).ToList();
        }

        public async Task<AccessLevel> GetByIdAsync(int id)
        {
            AccessLevelDetail detail = await GetAccessLevelDetailAsync(id);
            return new AccessLevel() { Id = detail.Id, Name = detail.Name };
        }

        public async Task<AccessLevelDetail> GetAccessLevelDetailAsync(int id)
        {
            await Task.Delay(Datastore.Latency);
            // Returns the stored object itself, so RenameAsync can edit its Name in place;
            // SingleOrDefault also throws if two entries share the id.
            AccessLevelDetail result = Datastore.AccessLevelDetails.SingleOrDefault(u => u.Id.Equals(id));
            if(result == null) { throw new DataServiceDataNotFoundException(); }
            return result;
        }

        public async Task<IEnumerable<ActiveArea>> GetActiveAreasAsync()
        {
            await Task.Delay(Datastore.Latency);
            return Datastore.ActiveAreas;
        }

        public async Task<AccessLevelDetail> AddAsync(AccessLevelDetail item)
        {
            NameValid(item.Name);
            // The next id is one above the current highest, so ids 1, 2 and 5 give 6; the caller's
            // own object is stored and returned with that id.
            item.Id = Datastore.AccessLevelDetails.Max(a => a.Id)+1;
            Datastore.AccessLevelDetails.Add(item);
            await Task.Delay(Datastore.Latency);
            return item;
        }

        private bool NameValid(string name)
        {
            Dictionary<string, string[]> vex = new Dictionary<string, string[]>();
            // An exact, case-sensitive match against every entry, the one being renamed included;
            // the method returns true or throws, never false.
            if (Datastore.AccessLevelDetails.Any(a => a.Name == name))
            {
                vex.Add("Name", new string[] { "Name already in use" });
            }
            if (vex.Count > 0)
            {
                throw new DataServiceDataValidationException(vex);
            }
            else
            {
                return true;
            }
        }

        public async Task UpdateAsync(AccessLevelDetail item)
        {
            // Ids below 2 cannot be updated, while RemoveAsync also protects id 2.
            if(item.Id < 2)
            {
                Dictionary<string, string[]> vex = new Dictionary<string, string[]>();
                vex.Add("AccessLevelDetail", new string[] { "Invalid access level id" });
                throw new DataServiceDataValidationException(vex);
            }
            AccessLevelDetail existing = await GetAccessLevelDetailAsync(item.Id.Value);
            if (existing == null) { throw new DataServiceDataNotFoundException(); }
            if (existing.Name != item.Name) { NameValid(item.Name); }
            // Replaces the old entry with the caller's object, which moves it to the end of the
            // list.
            Datastore.AccessLevelDetails.Remove(existing);
            Datastore.AccessLevelDetails.Add(item);
        }

        public async Task RenameAsync(AccessLevel item)
        {
            if (item.Id < 2)
            {
                Dictionary<string, string[]> vex = new Dictionary<string, string[]>();
                vex.Add("AccessLevelDetail", new string[] { "Invalid access level id" });
                throw new DataServiceDataValidationException(vex);
            }
            AccessLevelDetail existing = await GetAccessLevelDetailAsync(item.Id.Value);
            if (existing.Name != item.Name)
            {
                NameValid(item.Name);
                existing.Name = item.Name;
                // existing already holds the new name, so UpdateAsync skips its own name check and
                // stores the same object again.
                await UpdateAsync(existing);
            }
        }

        public async Task RemoveAsync(int id)
        {
            if(id <= 2)
            {
                Dictionary<string, string[]> vex = new Dictionary<string, string[]>();
                vex.Add("AccessLevelDetail", new string[] { "Invalid access level id" });
                throw new DataServiceDataValidationException(vex);
            }
            AccessLevelDetail item = await GetAccessLevelDetailAsync(id);
            Datastore.AccessLevelDetails.Remove(item);
        }
    }
}
