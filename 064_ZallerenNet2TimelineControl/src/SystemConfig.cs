/*
 * Holds the timeline's display settings, five colour integers and a list of time categories, and
 * converts them to and from XML with XmlSerializer. Categories are looked up through a dictionary
 * built lazily from the list; every place that replaces the list sets the dictionary back to null
 * so the next lookup rebuilds it. ResolveCategories rebuilds the list from a DataTable, taking
 * colours from the categories already held, and Deserialize falls back to SetDefaultValues when
 * given no XML. Serialize and Deserialize log any exception and do not pass it to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using log4net;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// XmlSerializer handles public members only, so the private dictionary is not written and
    /// stays null after deserialising until the first lookup builds it.
    /// </summary>
    [Serializable]
    public class SystemConfig
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private List<TimeCategory> _timeCategoryList;

        /// <summary>
        /// Index over _timeCategoryList keyed by CategoryId, where null means it must be rebuilt.
        /// Building it throws if two list entries share an id, since Dictionary.Add rejects
        /// duplicates.
        /// </summary>
        private Dictionary<int, TimeCategory> _timeCategoryHash;

        private int _weekendColour;      
        private int _monthAColour;
        private int _monthBColour;
        private int _holidayBarColour;
        private int _bradfordBarColour;

        #region public properties

        public int WeekendColour
        {
            get
            {
                return _weekendColour;
            }
            set
            {
                _weekendColour = value;
            }
        }

        public int MonthAColour
        {
            get
            {
                return _monthAColour;
            }
            set
            {
                _monthAColour = value;
            }
        }

        public int MonthBColour
        {
            get
            {
                return _monthBColour;
            }
            set
            {
                _monthBColour = value;
            }
        }

        public int HolidayBarColour
        {
            get
            {
                return _holidayBarColour;
            }
            set
            {
                _holidayBarColour = value;
            }
        }

        public int BradfordBarColour
        {
            get
            {
                return _bradfordBarColour;
            }
            set
            {
                _bradfordBarColour = value;
            }
        }

        public List<TimeCategory> TimeCategoryList
        {
            get { return _timeCategoryList; }
        }
        #endregion

        #region public methods

        public SystemConfig()
        {
            _timeCategoryList = new List<TimeCategory>();
            _timeCategoryHash = null;
        }

        /// <summary>
        /// Builds the new list in a local and swaps it in only after the loop, so the
        /// GetTimeCategoryById calls inside the loop still read the colours of the previous list.
        /// </summary>
        public void ResolveCategories(DataTable dt)
        {
            List<TimeCategory> timeCategoryList = new List<TimeCategory>();

            foreach (DataRow dr in dt.Rows)
            {
                TimeCategory timeCategory = new TimeCategory
                                                {
                                                    Obsolete = (bool) dr["Obsolete"],
                                                    CategoryId = (int) dr["CategoryId"],
                                                    ColorARGB = 0xB1,
                                                    Name = dr["Name"].ToString()
                                                };
                // Obsolete rows get text 178 appended to the name and are forced to gray; the
                // others copy the colour of the category with the same id in the current list.
                if (timeCategory.Obsolete)
                {
                    timeCategory.Name += Language.GetText(178);
                    timeCategory.ColorARGB = Color.Gray.ToArgb();
                }
                else
                {
                    // If the id is not yet known, the lookup adds a placeholder to the previous
                    // list and returns it, so the row takes the placeholder's fixed colour.
                    TimeCategory tc = GetTimeCategoryById(timeCategory.CategoryId);
                    timeCategory.ColorARGB = tc.ColorARGB;
                }

                timeCategoryList.Add(timeCategory);
            }
            _timeCategoryList = timeCategoryList;
            // Clears the index so the next lookup rebuilds it from the new list.
            _timeCategoryHash = null;
        }

        /// <summary>
        /// Never returns null: an unknown id gets a new non-obsolete category with a fixed colour
        /// and text 0xB3 as its name, stored in both the dictionary and the list so repeated
        /// lookups return the same object.
        /// </summary>
        public TimeCategory GetTimeCategoryById(int catId)
        {
            if (_timeCategoryHash == null)
            {
                _timeCategoryHash = new Dictionary<int, TimeCategory>();
                foreach (TimeCategory c in _timeCategoryList)
                {
                    _timeCategoryHash.Add(c.CategoryId, c);
                }
            }

            if (_timeCategoryHash.ContainsKey(catId))
            {
                return _timeCategoryHash[catId];
            }

            TimeCategory timeCategory = new TimeCategory
                                            {
                                                Obsolete = false,
                                                CategoryId = catId,
                                                ColorARGB = 0xB1,
                                                Name = Language.GetText(0xB3)
                                            };
            _timeCategoryHash.Add(catId, timeCategory);
            _timeCategoryList.Add(timeCategory);
            return timeCategory;
        }

        /// <summary>
        /// On success xmlText receives the XML of the config's public state; on a null config or a
        /// serializer failure the error is logged and xmlText keeps whatever it held.
        /// </summary>
        public static void Serialize(ref string xmlText, SystemConfig systemConfig)
        {

            StringWriter stringWriter = null;
            try
            {
                if (null != systemConfig)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(systemConfig.GetType());
                    stringWriter = new StringWriter();
                    xmlSerializer.Serialize(stringWriter, systemConfig);
                    xmlText = stringWriter.ToString();
                    stringWriter.Flush();
                    stringWriter.Close();
                }
                else
                {   //systemConfig==null should not happen... but!
                    throw new Exception("unspecified systemConfig");
                }
            }
            catch (Exception e)
            {
                _logger.Error("", e);
            }
        }

        /// <summary>
        /// Empty or null text resets the passed instance to defaults in place; otherwise a new
        /// instance parsed from the text replaces the caller's reference. A null instance, or any
        /// parse failure, is logged with the text and leaves the reference as it was.
        /// </summary>
        public static void Deserialize(string xmlText, ref SystemConfig systemConfig)
        {

            XmlSerializer xmlSerializer = null;
            StringReader stringReader = null;
            try
            {
                if (null != systemConfig)
                {
                    if (string.IsNullOrEmpty(xmlText))
                    {   //do not attempt to convert if xmlText is empty, use defaults
                        systemConfig.SetDefaultValues();
                    }
                    else
                    {   //systemConfig and xmlText populated, proceed to try to convert xmlText to systemConfig
                        xmlSerializer = new XmlSerializer(typeof(SystemConfig));
                        stringReader = new StringReader(xmlText);
                        systemConfig = (SystemConfig)xmlSerializer.Deserialize(stringReader);
                        stringReader.Close();
                    }
                }
                else
                {   //systemConfig==null should not happen... but!
                    throw new Exception("undefined systemConfig");
                }
            }
            catch (Exception e)
            {
                _logger.Error(xmlText, e);
            }
        }

        /// <summary>
        /// Sets fixed colours and a fixed set of (id, colour) categories that carry no name and are
        /// not obsolete; the index is cleared so lookups rebuild it from this list.
        /// </summary>
        private void SetDefaultValues()
        {
            WeekendColour = 0xB4;
            MonthAColour = 0xB5;
            MonthBColour = 0xB6;
            HolidayBarColour = 0xB7;
            BradfordBarColour = 0xB8;

            _timeCategoryList = new List<TimeCategory>();
            _timeCategoryHash = null;

            _timeCategoryList.Add(new TimeCategory(1, 0xBA));
            _timeCategoryList.Add(new TimeCategory(0, 0xB9));

            _timeCategoryList.Add(new TimeCategory(0x18, 0xB9));
            _timeCategoryList.Add(new TimeCategory(0x15, 0xB9));

            _timeCategoryList.Add(new TimeCategory(0x33, 0xBA));

            _timeCategoryList.Add(new TimeCategory(3, 0xB7));

            _timeCategoryList.Add(new TimeCategory(0x14, 0xBC));
            _timeCategoryList.Add(new TimeCategory(2, 0xB7));
            _timeCategoryList.Add(new TimeCategory(4, 0xB7));
            _timeCategoryList.Add(new TimeCategory(0x6E, 0xBA));
            _timeCategoryList.Add(new TimeCategory(0x5A, 0xBC));

            _timeCategoryList.Add(new TimeCategory(0x24, 0xBC));
            _timeCategoryList.Add(new TimeCategory(0x90, 0xBC));

            _timeCategoryList.Add(new TimeCategory(0x34, 0xBB));
            _timeCategoryList.Add(new TimeCategory(0xA4, 0xBD));
        }
        #endregion
    }

    /// <summary>
    /// Plain data holder with public fields; the parameterless constructor lets XmlSerializer
    /// create instances, and the two-argument one leaves Name null and Obsolete false.
    /// </summary>
    public class TimeCategory
    {
        public TimeCategory() { }
        public TimeCategory(int catId, int colour)
        {
            ColorARGB = colour;
            CategoryId = catId;
        }
        public int ColorARGB;
        public int CategoryId;
        public string Name;
        public bool Obsolete;
    }
}
