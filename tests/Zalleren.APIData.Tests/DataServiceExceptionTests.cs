/*
 * Checks that the validation exception holds the caller's own dictionary rather than a copy of it.
 */
using System.Collections.Generic;
using Xunit;

namespace Zalleren.APIData.Tests
{
    public class DataServiceExceptionTests
    {
        [Fact]
        public void ValidationExceptionCarriesTheCallersErrorsAsGiven()
        {
            var errors = new Dictionary<string, string[]> { ["FirstName"] = new[] { "required" } };
            DataServiceException ex = new DataServiceDataValidationException(errors);
            // This entry is added after construction, and the count of 2 shows the exception sees
            // later changes to the same dictionary.
            errors["LastName"] = new[] { "too long" };
            var validation = Assert.IsType<DataServiceDataValidationException>(ex);
            Assert.Same(errors, validation.ValidationErrors);
            Assert.Equal(2, validation.ValidationErrors.Count);
        }
    }
}
