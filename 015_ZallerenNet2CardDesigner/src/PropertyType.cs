namespace Zalleren.Net2.CardDesigner
{
	public enum PropertyType
	{
		/// <summary>
		/// Values double as string-table indexes and run from 300040, so TextAlignment is 300041.
		/// </summary>
		InvalidType = 300040,
		TextAlignment,
		LiveFormat,
		LiveField,
		LocationX,
		LocationY,
		Width,
		Height,
		Text,
		FontName,
		FontSize,
		FontBold,
		FontUnderline,
		FontItalic,
		ForeColour,
		BackColour,
		CardSide,
		ImageId,
		BorderColour,
		BorderSize,
		BorderStyle,
		ShapeType,
		/// <summary>
		/// Explicit values set these members out of sequence, so Transparency is 300064.
		/// </summary>
		Locked = 300067,
		LabelId = 300063,
		Transparency,
		GradientFill,
		ImageFill,
		OriginIndex = 300068
	}
}
