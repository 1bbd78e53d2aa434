using System;
using System.Data;
using AutoMapper;

namespace Zalleren.APIData.Net2.Net2Server.MappingProfiles
{
    /// <summary>
    /// profile to allow mapping between User images and database records
    /// </summary>
    public class UserImageMappingProfile: Profile
    {
        /// <summary>
        /// profile to allow mapping between User images and database records
        /// </summary>
        public UserImageMappingProfile()
        {
            // The ETag is UpdatedAt read as a string, so the column must already hold text and any
            // change to it changes the tag.
            CreateMap<IDataRecord, ETagResult<ImageData>>()
                .ForMember(m => m.ETag, options => options.MapFrom(d => (string)d["UpdatedAt"]))
                .ForMember(m => m.Value, options =>
                {
                    // Allowing null keeps a missing photo as a null Value rather than a created
                    // empty ImageData.
                    options.AllowNull();
                    options.MapFrom<ImageDataResolver>();
                })
            ;
        }
    }

    /// <summary>
    /// Resolver for imagedata
    /// </summary>
    public class ImageDataResolver : IValueResolver<IDataRecord, ETagResult<ImageData>, ImageData>
    {
        /// <summary>
        /// when reading from datarecord, convert the raw image bytes into base64 image data
        /// </summary>
        public ImageData Resolve(IDataRecord source, ETagResult<ImageData> destination, ImageData destMember,
            ResolutionContext context)
        {
            var rawData = source["Image"];

            // A DBNull Image column gives null, which the AllowNull setting above keeps as is.
            if (rawData != DBNull.Value)
            {
                return new ImageData { Base64Data = Convert.ToBase64String((byte[])rawData) };
            }

            return null;
        }
    }
}
