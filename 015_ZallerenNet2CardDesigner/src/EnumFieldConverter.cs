/*
 * Supplies drop-down value lists for property-grid string properties. FontNameFieldConverter
 * offers the names of the installed font families. EnumFieldConverter keeps four static tables
 * that map enum member names to localized display text and translates in both directions between
 * the two. Both Initialise methods must run before the lists are used: until then the font list
 * holds only "(none)", and the enum tables are null, so lookups fall back to an empty array or
 * PropertyValueNone.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
	public class FontNameFieldConverter : StringConverter
	{
		/// <summary>
		/// Replaced in full by Initialise, so the grid shows this single entry until Initialise has
		/// run.
		/// </summary>
		private static String[] _fontNames = new string[] { "(none)" };

		public static void Initialise()
		{
			_fontNames = new string[System.Drawing.FontFamily.Families.GetLength(0)];
			
			for(int i = 0; i < System.Drawing.FontFamily.Families.GetLength(0); i++)
			{
				System.Drawing.FontFamily f = System.Drawing.FontFamily.Families[i];
				_fontNames[i] = f.Name;
			}
			
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(_fontNames);
		}

    }
	
	public partial class EnumFieldConverter : StringConverter
	{
		/// <summary>
		/// Each table is keyed by enum member name, with the text from Language.GetText as its
		/// value.
		/// </summary>
		private static Hashtable _gradientFillList;
		private static Hashtable _shapeTypeList;
		private static Hashtable _alignmentList;
		private static Hashtable _imageFillList;

		/// <summary>
		/// Returns display texts in Hashtable order, which need not match the enum's declaration
		/// order; an unknown type or an uninitialised table gives an empty array.
		/// </summary>
		public static string[] GetEnumValues(PropertyType type)
		{
			string[] values = new string[0];
			Hashtable theList = null;
			if((type == PropertyType.ENUM_SHAPETYPE))
			{
				theList = _shapeTypeList;
			}
			else if ((type == PropertyType.ENUM_TEXT_ALIGNMENT))
			{
				theList = _alignmentList;
			}
			else if ((type == PropertyType.ENUM_GRADIENT_ANGLE))
			{
				theList = _gradientFillList;
			}
			else if ((type == PropertyType.ENUM_IMAGE_FILLTYPE))
			{
				theList = _imageFillList;
			}
			if((theList != null))
			{
				values = new string[theList.Values.Count];
				theList.Values.CopyTo(values, 0);
			}
			return values;
		}

		/// <summary>
		/// Calling this again builds fresh tables that replace the current ones.
		/// </summary>
		static public void Initialise()
		{
			_gradientFillList = new Hashtable();
			AddEnumValues(_gradientFillList, typeof(ImageItem.GradientFillAngle));
			_shapeTypeList = new Hashtable();
			AddEnumValues(_shapeTypeList, typeof(BaseItem.Shape));
			_alignmentList = new Hashtable();
			AddEnumValues(_alignmentList, typeof(TextItem.Alignment));
			_imageFillList = new Hashtable();
			AddEnumValues(_imageFillList, typeof(ImageItem.ImageFillType));
		}

		private static void AddEnumValues(Hashtable hashList, Type enumType)
		{
			foreach (Object val in Enum.GetValues(enumType))
			{
				// Unboxing to int succeeds only for enums whose underlying type is int; any other
				// type throws.
				hashList.Add(val.ToString(), Language.GetText((int)val));
			}
		}

		public static string ConvertIdToName(PropertyType type, object value)
		{
			string returnValue = PropertyValueNone;
			Hashtable theList = null;
			if ((type == PropertyType.ENUM_SHAPETYPE))
			{
				theList = _shapeTypeList;
			}
			else if ((type == PropertyType.ENUM_TEXT_ALIGNMENT))
			{
				theList = _alignmentList;
			}
			else if ((type == PropertyType.ENUM_GRADIENT_ANGLE))
			{
				theList = _gradientFillList;
			}
			else if ((type == PropertyType.ENUM_IMAGE_FILLTYPE))
			{
				theList = _imageFillList;
			}
		    
			// value must not be null, because ToString is called on it; a name missing from the
			// table returns PropertyValueNone.
			if((theList != null) && (theList.Contains(value.ToString())))
			{
				returnValue = theList[value.ToString()].ToString();
			}
			return returnValue;
		}

		public static object ConvertNameToId(PropertyType type, object value)
		{
			object returnValue = PropertyValueNone; //default
			Hashtable theList = null;
			if ((type == PropertyType.ENUM_SHAPETYPE))
			{
				theList = _shapeTypeList;
			}
			else if ((type == PropertyType.ENUM_TEXT_ALIGNMENT))
			{
				theList = _alignmentList;
			}
			else if ((type == PropertyType.ENUM_GRADIENT_ANGLE))
			{
				theList = _gradientFillList;
			}
			else if ((type == PropertyType.ENUM_IMAGE_FILLTYPE))
			{
				theList = _imageFillList;
			}
			if((theList != null))
			{
                // The search is linear and checks each value; if two members share the same
                // display text, the first key found in Hashtable order is returned.
                foreach (string key in theList.Keys)
			    {
			        if (theList[key].ToString() == value.ToString()) 
			        {
			            returnValue = key;
			            break;
			        }
			    }
			}
			return returnValue;
		}

		public override bool GetStandardValuesSupported(
			ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(
			ITypeDescriptorContext context)
		{
			string[] values = new []{PropertyValueNone};
			// The grid property's own name picks the table. For example, a property named
			// ENUM_SHAPETYPE lists the shape texts, and any name that is not a PropertyType member
			// shows only PropertyValueNone.
			if(System.Enum.IsDefined(typeof(PropertyType), context.PropertyDescriptor.Name))
			{
				values = GetEnumValues((PropertyType)System.Enum.Parse(typeof(PropertyType), context.PropertyDescriptor.Name));
			}
			return new StandardValuesCollection(values);
		}
	}
}
