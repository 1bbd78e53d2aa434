using System.Collections.Generic;

#pragma warning disable 1591

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Wraps a DepartmentsSet; both properties return the same set instance rather than a copy.
    /// </summary>
    internal class Departments : IDepartments, IInternalSet
    {
        private DepartmentsSet _departmentsSet;

        public Departments(DepartmentsSet newSet)
        {
            _departmentsSet = newSet;
        }

        /// <summary>
        /// Get a <see cref="DepartmentsSet"/> containg all <see cref="DepartmentsSet.DepartmentRow"/>
        /// </summary>
        public DepartmentsSet DepartmentsDataSource
        {
            get
            {
                return _departmentsSet;
            }
        }

        /// <summary>
        /// Returns a Dictionary that maps the Department Id to the Department Name for each Department.
        /// </summary>
        /// <returns>Dictionary with Department Id mapped to Department Name.</returns>
        public Dictionary<int, string> DepartmentsDictionary()
        {            
            var departmentNames = new Dictionary<int, string>();
            // An empty Department table yields an empty dictionary.
            foreach (DepartmentsSet.DepartmentRow department in _departmentsSet.Department.Rows)
            {
                // Add throws ArgumentException on a repeated DepartmentID, so ids must be unique
                // for this call to succeed.
                departmentNames.Add(department.DepartmentID, department.Name);
            }

            return departmentNames;
        }

        public System.Data.DataSet InternalDataSource
        {
            get { return _departmentsSet; }
        }
    }
}
