/*
 * Wraps an existing property descriptor so that a property grid shows localized names and
 * descriptions, while getting, setting, resetting, read-only state, serialization and type queries
 * pass straight to the wrapped descriptor. The display name and the description are each found the
 * same way. A key is read from a GlobalizedPropertyAttribute on the base descriptor, or taken from
 * the base display name if there is none. That key is then turned into a text id for
 * Language.GetText, either through a fixed table of names or through the PropertyType enum. Both
 * texts are worked out again on every read.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
    public class GlobalizedPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor basePropertyDescriptor;
        /// <summary>
        /// These hold the last computed results; the getters overwrite them on each read and never
        /// read them first, so they serve only as scratch storage.
        /// </summary>
        private String localizedName = "";
        private string localizedDescription = "";

        /// <summary>
        /// Passing the base descriptor to the base constructor copies its name and attributes into
        /// this descriptor, as well as keeping it for delegation.
        /// </summary>
        public GlobalizedPropertyDescriptor (PropertyDescriptor basePropertyDescriptor) : base(basePropertyDescriptor)
        {
            this.basePropertyDescriptor = basePropertyDescriptor;
        }

        public override bool CanResetValue(Object component)
        {
            return basePropertyDescriptor.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get { return basePropertyDescriptor.ComponentType; }
        }

        public override string DisplayName
        {
            get
            {
                string name = "";

                // Only an attribute whose runtime type is exactly GlobalizedPropertyAttribute
                // counts, not a subclass; if several are present, the last one's name wins.
                foreach (System.Attribute attribute in basePropertyDescriptor.Attributes)
                {
                    if (attribute.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                    {
                        name = ((GlobalizedPropertyAttribute)attribute).Name;
                    }
                }

                // With no attribute, or an empty name on it, the plain display name becomes the
                // lookup key.
                if (name.Length == 0)
                    name = basePropertyDescriptor.DisplayName;

                String localizedString = "";

                // A few keys have fixed text ids; matching is exact and case-sensitive, so "font"
                // would not hit the "Font" branch.
                if ("Border".Equals(name))
                {
                    localizedString = Language.GetText(2796);
                }
                else if ("ImageName".Equals(name))
                {
                    localizedString = Language.GetText(3019);
                }
                else if ("Font".Equals(name))
                {
                    localizedString = Language.GetText(2880);
                }
                else if ("FontColour".Equals(name))
                {
                    localizedString = Language.GetText(3058);
                }
                else if ("MyTextField".Equals(name))
                {
                    localizedString = Language.GetText(3059);
                }
                else if ("ImageColour".Equals(name))
                {
                    localizedString = Language.GetText(2797);
                }
                else
                {
                    // Any other key that names a PropertyType member uses that member's numeric
                    // value as the text id. For example, the key "Width" passes
                    // (int)PropertyType.Width to Language.GetText. Enum.IsDefined with a string is
                    // case-sensitive as well.
                    if (Enum.IsDefined(typeof(PropertyType), name))
                    {
                        localizedString = Language.GetText((int)Enum.Parse(typeof(PropertyType),
                            name));
                    }
                }

                // An empty lookup result falls back to the base display name instead of a blank
                // caption.
                if (!localizedString.Equals(""))
                {
                    localizedName = localizedString;
                }
                else
                {
                    localizedName = basePropertyDescriptor.DisplayName;
                }

                return localizedName;
            }
        }

        public override string Description
        {
            get
            {
                PropertyType propertyType;
                String description = "";

                // This is the same exact-type scan as in DisplayName, but it reads the attribute's
                // Description as the key.
                foreach (System.Attribute attribute in basePropertyDescriptor.Attributes)
                {
                    if (attribute.GetType().Equals(typeof(GlobalizedPropertyAttribute)))
                    {
                        description = ((GlobalizedPropertyAttribute)attribute).Description;
                    }
                }

                // Without a description key, the base display name (not the base description)
                // becomes the key, so a property with no attribute is matched by its name against
                // the same fixed list and enum.
                if (description.Length == 0)
                    description = basePropertyDescriptor.DisplayName;

                String localizedString = "";

                // These fixed keys map to different text ids from the ones DisplayName uses for
                // the same keys.
                if ("Border".Equals(description))
                {
                    localizedString = Language.GetText(4029);
                }
                else if ("ImageName".Equals(description))
                {
                    localizedString = Language.GetText(3018);
                }
                else if ("Font".Equals(description))
                {
                    localizedString = Language.GetText(3020);
                }
                else if ("FontColour".Equals(description))
                {
                    localizedString = Language.GetText(3021);
                }
                else if ("MyTextField".Equals(description))
                {
                    localizedString = Language.GetText(3022);
                }
                else if ("ImageColour".Equals(description))
                {
                    localizedString = Language.GetText(3023);
                }
                else
                {
                    if (Enum.IsDefined(typeof(PropertyType), description))
                    {
                        propertyType = (PropertyType)Enum.Parse(typeof(PropertyType), description);

                        // The cases write the enum with global:: because inside this class the
                        // bare name PropertyType in an expression means the overridden Type
                        // property below. Enum members with no case here leave the text empty.
                        switch (propertyType)
                        {
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Background:
                                localizedString = Language.GetText(3024);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Colour:
                                localizedString = Language.GetText(3025);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Dock:
                                localizedString = Language.GetText(3026);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Foreground:
                                localizedString = Language.GetText(3027);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Height:
                                localizedString = Language.GetText(3028);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.HJustification:
                                localizedString = Language.GetText(3029);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Left:
                                localizedString = Language.GetText(3030);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.ShowFromDatabase:
                                localizedString = Language.GetText(3031);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Stretch:
                                localizedString = Language.GetText(3032);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Text:
                                localizedString = Language.GetText(3033);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Top:
                                localizedString = Language.GetText(3034);
                                break;
                            case global::Zalleren.Net2.CardDesigner.PropertyType.Width:
                                localizedString = Language.GetText(3035);
                                break;
                        }
                    }
                }

                // Unlike DisplayName there is no fallback here, so an unmatched key gives an empty
                // description.
                localizedDescription = localizedString;

                return localizedDescription;
            }
        }

        /// <summary>
        /// The remaining members only forward to the wrapped descriptor, so values are read and
        /// written on the component just as they would be without this wrapper.
        /// </summary>
        public override object GetValue(Object component)
        {
            return basePropertyDescriptor.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get { return basePropertyDescriptor.IsReadOnly; }
        }

        public override string Name
        {
            get { return basePropertyDescriptor.Name; }
        }

        public override Type PropertyType
        {
            get { return basePropertyDescriptor.PropertyType; }
        }

        public override void ResetValue(Object component)
        {
            basePropertyDescriptor.ResetValue(component);
        }

        public override bool ShouldSerializeValue(Object component)
        {
            return basePropertyDescriptor.ShouldSerializeValue(component);
        }

        public override void SetValue(Object component, Object value)
        {
            basePropertyDescriptor.SetValue(component, value);
        }
    }
}
