/*
 * Image item whose bitmap comes from a named live data field instead of a file. Setting CardField
 * stores the field name and reloads the bitmap from MainHandler.LiveData, and LiveDataChanged runs
 * the same reload. The reload loads the field's image, uses an error bitmap when the field returns
 * nothing, and uses an empty bitmap when live data is missing or inactive or no field is named;
 * after any of these it raises CardModified. Image, ImageId, Text and Filename cannot be set on
 * this item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

using log4net;



namespace Zalleren.Net2.CardDesigner
{
    internal class ContentImageItem : ImageItem
    {
        /// <summary>
        /// Name of the live data field. An empty string means none has been chosen.
        /// </summary>
        protected string _liveField = string.Empty;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public ContentImageItem()
            : base()
        {
            _imageId = "Live Data Field";
        }

        [Browsable(false)]
        public override string ImageId
        {
            get
            {
                return _text;
            }
        }

        /// <summary>
        /// The base result wins. The field name is returned only for CardField, and only when the
        /// base gives an empty string.
        /// </summary>
        public override string GetProperty(PropertyType type)
        {
            string sValue = base.GetProperty(type);

            if (sValue.Equals(string.Empty))
            {
                if (type == PropertyType.CardField) sValue = _liveField;
            }

            return sValue;
        }

        protected override void InitialiseCanSetList()
        {
            base.InitialiseCanSetList();

            _canSetList.Remove(PropertyType.Image.ToString());
            _canSetList.Remove(PropertyType.ImageId.ToString());
            _canSetList.Remove(PropertyType.Text.ToString());
            _canSetList.Remove(PropertyType.Filename.ToString());
        }

        /// <summary>
        /// A locked item ignores everything except Locked, and a property not in the settable list
        /// is ignored too. Both cases still return true, so a true result does not mean the value
        /// changed. Only CardField is handled here, and all else goes to the base class.
        /// </summary>
        public override bool SetProperty(PropertyType type, string value)
        {

            if (!_locked || type == PropertyType.Locked)
            {
                if (CanSet(type.ToString()))
                {
                    bool bHandeled = true;

                    switch (type)
                    {
                        case PropertyType.CardField:
                            HandleSetProperty(value, ref _liveField, type);
                            // Reloads right after the name is stored, so the bitmap always matches
                            // the current field.
                            UpdateImageField();
                            break;

                        default:
                            bHandeled = false;
                            break;
                    }

                    if (!bHandeled)
                        return base.SetProperty(type, value);
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        private void UpdateImageField()
        {
            // Starts as missing and is cleared only when a field image is actually loaded, so the
            // error and empty cases both count as missing.
            _missingImage = true;
            if (MainHandler.LiveData != null)
            {
                if (MainHandler.LiveData.LiveDataActive)
                {
                    if (!_liveField.Equals(string.Empty))
                    {
                        object objBuffer = MainHandler.LiveData.GetFieldImage(_liveField);
                        if (objBuffer != null)
                        {
                            _sourceBitmap = DataAccess.BitmapFromField(objBuffer);
                            _missingImage = false;
                        }
                        else
                        {
                            _sourceBitmap = GetErrorBitmap();
                        }
                    }
                    else
                    {
                        _sourceBitmap = GetEmptyBitmap();
                    }
                }
                else
                {
                    _sourceBitmap = GetEmptyBitmap();
                }
            }
            else
            {
                _sourceBitmap = GetEmptyBitmap();
            }
            // Raised on every path, including the error and empty ones, so the card redraws
            // whatever bitmap was chosen.
            RaiseEvent(new CardEventArgs(CardEventType.CardModified, _visibleRect));
        }

        public override void LiveDataChanged()
        {
            UpdateImageField();
        }
    }
}
