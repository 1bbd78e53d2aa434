/*
 * Gives the properties popup its own names for item properties as compile-time aliases of
 * PropertyType values, so a popup field and the property it edits are one enum value and need no
 * lookup.
 */
namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// The layout field names the properties popup uses for an item's properties. Each one names
    /// the PropertyType that BaseItem.GetProperty/SetProperty and CanSet take.
    /// </summary>
    public static class LayoutField
    {
        /// <summary>
        /// Being const, each alias is copied into the calling code when it is built; a caller in
        /// another assembly keeps the old value until it is rebuilt.
        /// </summary>
        public const PropertyType DisplayLocationX = PropertyType.LocationX;
        public const PropertyType DisplayLocationY = PropertyType.LocationY;
        public const PropertyType DisplayWidth = PropertyType.Width;
        public const PropertyType DisplayHeight = PropertyType.Height;
        public const PropertyType BorderColour = PropertyType.BorderColour;
        public const PropertyType BorderStyle = PropertyType.BorderStyle;
        /// <summary>
        /// The popup name and the property differ here: LiveText edits PropertyType.Text.
        /// </summary>
        public const PropertyType LiveText = PropertyType.Text;
        public const PropertyType LiveFormat = PropertyType.LiveFormat;
        public const PropertyType LiveFontName = PropertyType.FontName;
        public const PropertyType LiveFontSize = PropertyType.FontSize;
        public const PropertyType LiveFontIsBold = PropertyType.FontBold;
        public const PropertyType LiveFontIsItalic = PropertyType.FontItalic;
        public const PropertyType LiveFontIsUnderline = PropertyType.FontUnderline;
        public const PropertyType TextForeColour = PropertyType.ForeColour;
        public const PropertyType TextBackColour = PropertyType.BackColour;
        public const PropertyType TextTransparency = PropertyType.Transparency;
        public const PropertyType TextAlignment = PropertyType.TextAlignment;
        public const PropertyType ImageShape = PropertyType.ShapeType;
        /// <summary>
        /// The image pair maps by role, not by name: LiveImageName selects ImageId and
        /// LiveImageType selects ImageFill.
        /// </summary>
        public const PropertyType LiveImageName = PropertyType.ImageId;
        public const PropertyType LiveImageType = PropertyType.ImageFill;
        public const PropertyType LiveFilename = PropertyType.Filename;
        public const PropertyType BackgroundGradient = PropertyType.GradientFill;
    }
}
