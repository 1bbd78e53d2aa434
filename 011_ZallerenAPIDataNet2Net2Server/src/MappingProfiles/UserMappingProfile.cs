/*
 * Defines an AutoMapper profile that builds a User from one row of a data reader, reading each
 * column by name and casting it to the property's type. Nullable text and date columns become null
 * when empty, while custom fields go through a nested resolver that always yields a fixed-order
 * array. Every column read here must exist in the row, or the lookup fails during mapping.
 */
using System;
using Zalleren.APIData;
using AutoMapper;
using AutoMapper.Configuration;
using System.Data;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// Mapping rules are fixed in the constructor, so they take effect when the profile is added to
    /// a mapper configuration.
    /// </summary>
    public class UserMappingProfile : Profile
    {
        public UserMappingProfile()
        {
            // UserId has no null check: a DBNull value or a non-int column makes the cast throw
            // and aborts mapping of the whole row.
            CreateMap<IDataRecord, User>()
                .ForMember(u => u.Id, opt => opt.MapFrom(dr => (int)dr["UserId"]))
                .ForMember(u => u.FirstName, opt =>
                {
                    opt.AllowNull();
                    // Blank and missing text both become null, so callers cannot tell an empty
                    // FirstName from an absent one.
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("FirstName") ? null : (string)dr["FirstName"]);
                })
                .ForMember(u => u.MiddleName, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("MiddleName") ? null : (string)dr["MiddleName"]);
                })
                .ForMember(u => u.LastName, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("LastName") ? null : (string)dr["LastName"]);
                })
                .ForMember(u => u.ExpiryDate, opt =>
                {
                    opt.AllowNull();
                    // The DateTimeOffset offset comes from the DateTime's Kind: a Utc value gets
                    // offset zero, while a Local or Unspecified value takes the local machine's
                    // offset.
                    opt.MapFrom(dr => dr.IsDBNull(dr.GetOrdinal("ExpiryDate")) ? (DateTimeOffset?)null : new DateTimeOffset((DateTime)dr["ExpiryDate"]));
                })
                .ForMember(u => u.ActivateDate, opt =>
                {
                    opt.AllowNull();
                    // Same conversion as ExpiryDate, so the two dates share the server's time zone
                    // when the stored value has no Kind.
                    opt.MapFrom(dr => dr.IsDBNull(dr.GetOrdinal("ActivateDate")) ? (DateTimeOffset?)null : new DateTimeOffset((DateTime)dr["ActivateDate"]));
                })
                .ForMember(u => u.Telephone, opt =>
                {
                    opt.AllowNull();
                    // Telephone, Extension and Fax follow the same null-on-empty rule as the name
                    // fields.
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("Telephone") ? null : (string)dr["Telephone"]);
                })
                .ForMember(u => u.Extension, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("Extension") ? null : (string)dr["Extension"]);
                })
                .ForMember(u => u.Fax, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("Fax") ? null : (string)dr["Fax"]);
                })
                .ForMember(u => u.IsAlarmUser, opt =>
                {
                    // Unlike the two flags below, a DBNull here becomes false rather than null, so
                    // the property stays non-nullable.
                    opt.MapFrom(dr => dr.IsDBNull(dr.GetOrdinal("IsAlarmUser")) ? false : (bool)dr["IsAlarmUser"]);
                })
                .ForMember(u => u.IsAntiPassbackUser, opt =>
                {
                    opt.AllowNull();
                    // The bool? cast on the null branch gives both branches one type, so a DBNull
                    // keeps its meaning as null instead of becoming false.
                    opt.MapFrom(dr => dr.IsDBNull(dr.GetOrdinal("IsAntiPassbackUser")) ? (bool?)null : (bool)dr["IsAntiPassbackUser"]);
                })
                .ForMember(u => u.IsLockdownExempt, opt =>
                {
                    opt.AllowNull();
                    opt.MapFrom(dr => dr.IsDBNull(dr.GetOrdinal("IsLockdownExempt")) ? (bool?)null : (bool)dr["IsLockdownExempt"]);
                })
                .ForMember(u => u.PIN, opt =>
                {
                    opt.AllowNull();
                    // An empty PIN is stored as null, so a blank PIN and no PIN look the same
                    // after mapping.
                    opt.MapFrom(dr => dr.IsDbNullOrEmpty("PIN") ? null : (string)dr["PIN"]);
                })
                .ForMember(u => u.HasImage, opt =>
                {
                    // HasImage is cast directly, so the query must always return a non-null bit
                    // for it.
                    opt.MapFrom(dr => (bool)dr["HasImage"]);
                })
                .ForMember(u => u.CustomFields, opt => opt.MapFrom<CustomFieldsValueResolver>());
        }

        /// <summary>
        /// Packs fixed address and contact columns into CustomFieldValue entries keyed by the
        /// CustomFieldTypes enum's integer values.
        /// </summary>
        public class CustomFieldsValueResolver : IValueResolver<IDataRecord, User, CustomFieldValue[]>
        {
            /// <summary>
            /// The existing destMember is ignored, and a new array replaces whatever CustomFields
            /// held before.
            /// </summary>
            public CustomFieldValue[] Resolve(IDataRecord source, User destination, CustomFieldValue[] destMember, ResolutionContext context)
            {
                // The result always has fourteen entries in this order, and blank columns give
                // string.Empty rather than null. For example, a row with a null Email still yields
                // an Email entry whose Value is "".
                return new[]
                {
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Title, Value = source.IsDbNullOrEmpty("Title") ? string.Empty : (string)source["Title"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Department, Value = source.IsDbNullOrEmpty("Department") ? string.Empty : (string)source["Department"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Company, Value = source.IsDbNullOrEmpty("Company") ? string.Empty : (string)source["Company"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.MobileTelephone, Value = source.IsDbNullOrEmpty("MobileTelephone") ? string.Empty : (string)source["MobileTelephone"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Email, Value = source.IsDbNullOrEmpty("Email") ? string.Empty : (string)source["Email"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.SecondaryEmail, Value = source.IsDbNullOrEmpty("SecondaryEmail") ? string.Empty : (string)source["SecondaryEmail"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Radius, Value = source.IsDbNullOrEmpty("Radius") ? string.Empty : (string)source["Radius"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.User2, Value = source.IsDbNullOrEmpty("User2") ? string.Empty : (string)source["User2"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.EscortedBy, Value = source.IsDbNullOrEmpty("EscortedBy") ? string.Empty : (string)source["EscortedBy"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Address, Value = source.IsDbNullOrEmpty("Address") ? string.Empty : (string)source["Address"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Address2, Value = source.IsDbNullOrEmpty("Address2") ? string.Empty : (string)source["Address2"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Address3, Value = source.IsDbNullOrEmpty("Address3") ? string.Empty : (string)source["Address3"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Town, Value = source.IsDbNullOrEmpty("Town") ? string.Empty : (string)source["Town"] },
                    new CustomFieldValue() {Id = (int)CustomFieldTypes.Country, Value = source.IsDbNullOrEmpty("Country") ? string.Empty : (string)source["Country"] },
                };
            }
        }
    }
}
