/*
 * Holds per-user layout and display settings and converts them to and from XML with XmlSerializer.
 * Every property setter is gated by a write flag that the constructor turns on and AllowWrite can
 * turn off, so a caller can freeze the values while still reading them. Deserialize either fills
 * an existing instance with built-in defaults when no XML is given, or replaces the caller's
 * reference with a freshly deserialized instance. Serialize writes into a caller-supplied string.
 * Both static methods log failures instead of throwing, leaving the ref argument as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalleren.Net2.OemClientLibrary;

namespace Zalleren.Net2.Timeline.Control
{
    [Serializable]
    public class LoginConfig
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string _lastDepartmentSelected;

        private Int32 _panelEventsWidth;

        private Int32 _panelDetailHeight;
        private Int32 _panelFilterWidth;
        private Int32 _panelUserWidth;
        private Boolean _panelFilterExpanded;
        private Boolean _panelDetailExpanded;

        /// <summary>
        /// When false, every public setter silently drops the assigned value. The flag is a private
        /// field with only a method to change it, so XmlSerializer does not write it out.
        /// </summary>
        private Boolean _allowWrite;
        private Boolean _tooltipsVisible;
        private Boolean _navigatorVisible;
        private Boolean _cursorVisible;
        private Boolean _detailDisplay;

        /// <summary>
        /// Exposed without a setter, so callers change it only through the list itself, and the
        /// write flag does not guard its contents.
        /// </summary>
        private List<Int32> _visibleCategories;

        public Boolean DetailDisplay
        {
            get { return _detailDisplay; }
            set { if (_allowWrite) _detailDisplay = value; }
        }

        public Boolean CursorVisible
        {
            get { return _cursorVisible; }
            set { if (_allowWrite) _cursorVisible = value; }
        }

        public Boolean NavigatorVisible
        {
            get { return _navigatorVisible; }
            set { if (_allowWrite) _navigatorVisible = value; }
        }

        public Boolean TooltipsVisible
        {
            get { return _tooltipsVisible; }
            set { if (_allowWrite) _tooltipsVisible = value; }
        }

        public Boolean PanelDetailExpanded
        {
            get { return _panelDetailExpanded; }
            set { if (_allowWrite) _panelDetailExpanded = value; }
        }

        public List<int> VisibleCategories
        {
            get { return _visibleCategories; }
        }

        public Boolean PanelFilterExpanded
        {
            get { return _panelFilterExpanded; }
            set { if (_allowWrite) _panelFilterExpanded = value; }
        }

        public Int32 PanelUserWidth
        {
            get { return _panelUserWidth; }
            set { if (_allowWrite) _panelUserWidth = value; }
        }

        public Int32 PanelFilterWidth
        {
            get { return _panelFilterWidth; }
            set { if (_allowWrite) _panelFilterWidth = value; }
        }

        public Int32 PanelEventsWidth
        {
            get { return _panelEventsWidth; }
            set { if (_allowWrite) _panelEventsWidth = value; }
        }

        public Int32 PanelDetailHeight
        {
            get { return _panelDetailHeight; }
            set { if (_allowWrite) _panelDetailHeight = value; }
        }

        public String LastDepartmentSelected
        {
            get { return _lastDepartmentSelected; }
            set { if (_allowWrite) _lastDepartmentSelected = value; }
        }

        /// <summary>
        /// XmlSerializer builds instances through this parameterless constructor, so deserialized
        /// objects start writable and their setters accept the stored values.
        /// </summary>
        public LoginConfig()
        {
            _allowWrite = true;

            _visibleCategories = new List<int>();
        }

        public void AllowWrite(Boolean value)
        {
            _allowWrite = value;
        }

        public static void Serialize(ref String xml, LoginConfig userConfig)
        {
            StringWriter sw = null;

            try
            {
                // A null object is reported through the catch below rather than to the caller, so
                // xml keeps its prior value.
                if (userConfig == null)
                    throw new Exception("Configuration object was null");

                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(userConfig.GetType());

                sw = new StringWriter();
                xmlSerializer.Serialize(sw, userConfig);
                sw.Flush();

                xml = sw.ToString();
                sw.Close();
            }
            catch (Exception e)
            {
                _logger.Error(@"Unable to serialize user config", e);
            }
        }

        public static void Deserialize(String xml, ref LoginConfig config)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = null;
            StringReader reader = null;

            try
            {
                if (config == null)
                {
                    throw new Exception("Configuration object was null");
                }

                if (string.IsNullOrEmpty(xml))
                {
                    // configuration wasn't found, probably the first time the application has been used, so 
                    // just use default values. 
                    config.SetDefaultValues();
                    return;
                }

                xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(LoginConfig));

                reader = new StringReader(xml);
                // Replaces the caller's reference with a new instance rather than copying into the
                // one passed in, so other references to the old object keep the old values.
                config = (LoginConfig)xmlSerializer.Deserialize(reader);
                reader.Close();
            }
            catch (Exception e)
            {
                // The raw XML is logged as the message. On a parse failure, config still refers to
                // the object passed in, not to defaults.
                _logger.Error(xml, e);
            }
        }

        /// <summary>
        /// Assigns fields directly, so the defaults apply even when writes are disabled. The last
        /// department selection and the write flag are left unchanged.
        /// </summary>
        private void SetDefaultValues()
        {
            _cursorVisible = false;
            _detailDisplay = false;
            _panelDetailExpanded = false;
            _panelDetailHeight = 114;
            _panelEventsWidth = 320;
            _panelFilterExpanded = false;
            _panelFilterWidth = 192;
            _panelUserWidth = 192;
            _tooltipsVisible = true;
            _navigatorVisible = false;
            // Replaces the list object, so any reference previously taken from VisibleCategories
            // no longer reflects the configuration.
            _visibleCategories = new List<Int32>(new Int32[] { (Int32)OEMLibrary.CID_ALARM, (Int32)OEMLibrary.CID_EVENT_LOGGING, (Int32)OEMLibrary.CID_DOOR, (Int32)OEMLibrary.CID_MISC_EVENTS });
        }
    }
}
