namespace Zalleren.Net2.CardDesigner
{
    using System;

    /// <summary>
    /// Class GlobalizedPropertyAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        /// <summary>
        /// The resource description.
        /// </summary>
        private string resourceDescription = string.Empty;

        /// <summary>
        /// The resource name.
        /// </summary>
        private string resourceName = string.Empty;

        /// <summary>
        /// The resource table.
        /// </summary>
        private string resourceTable = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalizedPropertyAttribute" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public GlobalizedPropertyAttribute(string name)
        {
            // The name is required at construction; Description and Table start as empty strings
            // and are only set through their properties.
            this.resourceName = name;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                // Returns an empty string, never null, until a value is assigned.
                return this.resourceDescription;
            }

            set
            {
                this.resourceDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return this.resourceName;
            }

            set
            {
                this.resourceName = value;
            }
        }

        /// <summary>
        /// Gets or sets the table.
        /// </summary>
        /// <value>The table.</value>
        public string Table
        {
            get
            {
                return this.resourceTable;
            }

            set
            {
                this.resourceTable = value;
            }
        }
    }
}
