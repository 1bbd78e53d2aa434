using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Door, area or door group shown in a tree; ParentId of -1 marks a top-level item.
    /// </summary>
    public class Entity : DataItem<int?>
    {
        /// <summary>
        /// Name of Entity (Door, area, etc).
        /// </summary>
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Unique identifier for an entity within Net2. Can act as either a Net2 Area Id or 
        /// a door group Id depending on <see cref="Type"/>.<para>Server Default Value: -1</para>
        /// </summary>
        public override Int32? Id { get; set; }

        /// <summary>
        /// If true, then Entity represents a <see cref="Type">Door Group</see>, otherwise false. An Entity
        /// that represents a Net2 database <see cref="Type.Area">Area</see> is never considered a group
        /// </summary>
        public Boolean? IsGroup { get; set; }

        /// <summary>
        /// Unique identifier for an parent <see cref="Entity"/> of this one. If Id is equal to <b>-1</b> Entity will be
        /// considered a top level list member.<para>Server Default Value: -1</para>
        /// </summary>
        public Int32 ParentId { get; set; }

        /// <summary>
        /// Type of entity.
        /// </summary>
        public EntityType Type { get; set; }

        /// <summary>
        /// Unique identifier for type of <see cref="Entity"/>. 
        /// </summary>
        public Int32 TypeId
        {
            // TypeId and Type share one value, so setting either changes both.
            get { return (Int32)Type; }
            // Any integer is accepted, even one with no named EntityType member.
            set { Type = (EntityType)value; }
        }

        /// <summary>
        /// Flag that denotes if the <see cref="Entity"/> is/can be modified.<para>Server Default Value: false</para>
        /// </summary>
        public Boolean ReadOnly { get; set; }
    }
}
