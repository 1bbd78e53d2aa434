namespace Zalleren.APIData.Net2.Mocks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Zalleren.APIData.Net2.Services;

    /// <summary>
    /// MockDepartmentsService
    /// </summary>
    public class MockDepartmentsService : MockService, IDepartmentsService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MockDepartmentsService"/> class.
        /// </summary>
        /// <param name="datastore">
        /// The Datastore.
        /// </param>
        public MockDepartmentsService(MockDataStore datastore) : base(datastore)
        {
        }

        /// <inheritdoc/>
        public async Task<Department> AddAsync(Department item)
        {
            // New id is one above the current highest, so ids removed from the top can be reused.
            // An empty list has no highest id, so the first department gets id 1.
            var id = this.Datastore.Departments.Max(d => (int?)d.Id).GetValueOrDefault() + 1;
            item.Id = id;

            // Sleep as if this call is done asynchronously
            await Task.Delay(this.Datastore.Latency);

            this.Datastore.Departments.Add(item);

            return await Task.FromResult(item);
        }

        /// <inheritdoc/>
        public async Task<Department> GetByIdAsync(int? id)
        {
            // Existence is checked before the delay, so a missing id fails at once. A null id
            // matches no department and throws not-found.
            if (this.Datastore.Departments.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Sleep as if this call is done asynchronously
            await Task.Delay(this.Datastore.Latency);

            var department = this.Datastore.Departments.SingleOrDefault(s => s.Id.Equals(id));

            return await Task.FromResult(department);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> GetAllAsync()
        {
            // Sleep as if this call is done asynchronously
            await Task.Delay(this.Datastore.Latency);

            var departments = this.Datastore.Departments;

            return await Task.FromResult(departments);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Department>> GetUsersDepartmentsAsync(int userId)
        {
            // Throws not-found when no user has this id, even though membership comes only from
            // UsersDepartments.
            var userIdMatches = this.Datastore.Users.Select(s => s.Id.Equals(userId)).ToList();

            if (!userIdMatches.Contains(true))
            {
                throw new DataServiceDataNotFoundException();
            }

            // Sleep as if this call is done asynchronously
            await Task.Delay(this.Datastore.Latency);

            // Deferred query: it runs when the caller enumerates, against the stores as they are
            // then. UsersDepartments pairs are (user id, department id).
            var departments = this.Datastore.Departments.Where(
                d => this.Datastore.UsersDepartments.Any(ud => ud.Item2.Equals(d.Id) && ud.Item1.Equals(userId)));

            return await Task.FromResult(departments);
        }

        /// <inheritdoc/>
        public async Task RemoveAsync(int? id)
        {
            var department = await this.GetByIdAsync(id);

            this.Datastore.Departments.Remove(department);
        }

        /// <inheritdoc/>
        public async Task UpdateAsync(int? id, Department item)
        {
            // Replaces by removal then append, so the updated department moves to the end of the
            // list. The item's own Id is kept as passed; it is not set from the id argument.
            await this.RemoveAsync(id);

            this.Datastore.Departments.Add(item);
        }
    }
}
