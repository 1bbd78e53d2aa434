/*
 * A logged event as a data item: when and where it happened, its type and subtype with their
 * descriptions, the token and user involved, any linked event, and a priority.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class Event : DataItem<int?>
    {
        /// <summary>
        /// DateTimeOffset keeps the offset with the time, so the same moment reads the same across
        /// time zones.
        /// </summary>
        public DateTimeOffset EventDate { get; set; }
        public override int? Id { get; set; }
        public string Where { get; set; }
        public int? TokenNumber { get; set; }
        public int? EventTypeId { get; set; }
        public string EventTypeDescription { get; set; }
        public int? EventSubTypeId { get; set; }
        public string EventSubTypeDescription { get; set; }
        public int? LinkedEventId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public int? UserId { get; set; }
        public int? Priority { get; set; }
    }
}
