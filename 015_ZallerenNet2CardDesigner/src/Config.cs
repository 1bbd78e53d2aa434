/*
 * Holds the card designer's editor settings, persists them as XML and tells listeners when they
 * change. Most property setters compare the new value with the stored one and, only on a real
 * change, raise a private event through RaiseEvent; listeners join through SubscribeToConfigData.
 * Initialise must run first: it sets the static file path that Save later writes to, and it
 * replaces the caller's instance with one built by the XML serializer. Grid spacing and proximity
 * gap are stored in the active unit and converted to pixels, scaled by zoom, only when read
 * through the Get methods.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml;

namespace Zalleren.Net2.CardDesigner
{
	[Serializable()]
	public class Config
	{
		#region Fields

		/// <summary>
		/// Centimeter has no explicit value, so it takes the next one after pixel; ConvertUnits has
		/// no branch of its own for it.
		/// </summary>
		public  enum UnitType
      {
        mm = 300265,
        inch = 300266,
        pixel = 300267,
        Centimeter
      }

		public  enum Axis 
		{
			XAxis,
			YAxis
		}

		/// <summary>
		/// Private, so outside code can only add handlers through SubscribeToConfigData.
		/// </summary>
		private event MainEventHandler _configDataChanged ;
		
		private bool _showTooltips;
		private bool _snapLinesActive;
		private bool _proximityActive;
		private bool _gridLinesActive;

		private bool _showSnapCentre;
		private bool _showSnapText;
		private bool _showSnapBorder;

		private bool _propertiesHide;

		/// <summary>
		/// Static and set only by Initialise, so Save depends on Initialise having run in the same
		/// process.
		/// </summary>
		private static string _localConfigFileLocation;
		
		private Color _snapColour,_grabSingleColour,_grabAddColour, _defaultImageColour;
		/// <summary>
		/// The Un suffix marks values held in the active UnitType, not in pixels.
		/// </summary>
		private float _proximityActiveGapUn, _gridXUn, _gridYUn;
		private string _defaultFontName;
		private int _defaultFontSize;
		private float _zoomScale;

		private UnitType _unitType;
		private string _activePrinter;

		private int _messageTimeout;
		private bool _showPropertyGrid;

		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region Event Management

		/// <summary>
		/// The null check covers the case where nobody has subscribed yet, such as while the
		/// serializer is filling in a fresh instance.
		/// </summary>
		private void RaiseEvent(MainEventArgs args)
		{
			if (_configDataChanged != null)
				_configDataChanged(this,args);
		}

		#endregion
	
		#region Property

		#region GUI Config Settings

		/// <summary>
		/// Unlike most setters here, this one and ShowPropertyGrid raise no change event.
		/// </summary>
		public bool ShowTooltips
		{
			get
			{
				return _showTooltips;
			}
			set
			{
				_showTooltips=value;
			}
		}

		public bool ShowPropertyGrid
		{
			set
			{
				_showPropertyGrid = value;
			}
			get
			{
				return _showPropertyGrid;
			}
		}

		public int MessageTimeoutSec
		{
			get
			{
				return _messageTimeout;
			}
			set
			{
				if (_messageTimeout != value)
				{
					_messageTimeout = value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}


		/// <summary>Where the image chooser starts; not serialised.</summary>
		[XmlIgnore]
		public string ImageBrowseDirectory { get; set; } = string.Empty;

		public string ActivePrinter
		{
			get
			{
				return _activePrinter;
			}
			set
			{
				if ( _activePrinter != value) 
				{
					_activePrinter=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public int DefaultFontSize
		{
			get
			{
				return _defaultFontSize;
			}
			set
			{
				if ( _defaultFontSize != value) 
				{
					_defaultFontSize=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public string DefaultFontName
		{
			get
			{
				return _defaultFontName;
			}
			set
			{
				if ( _defaultFontName != value) 
				{
					_defaultFontName=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public bool PropertiesHidden
		{
			get
			{
				return _propertiesHide;
			}
			set
			{
				if ( _propertiesHide != value) 
				{
					_propertiesHide=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}


		/// <summary>
		/// Colours are exposed as ARGB integers, so the XML holds plain numbers. The check compares
		/// Color values, and a named colour such as the constructor's Color.Red does not equal
		/// Color.FromArgb with the same ARGB, so the first such assignment still counts as a
		/// change.
		/// </summary>
		public int DefaultImageColour
		{
			get
			{
				return this._defaultImageColour.ToArgb();
			}
			set
			{
				if ( _defaultImageColour != Color.FromArgb(value)) 
				{
					_defaultImageColour=Color.FromArgb(value);
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public int GrabAddColour
		{
			get
			{
				return this._grabAddColour.ToArgb();;
			}
			set
			{
				if ( _grabAddColour != Color.FromArgb(value)) 
				{
					_grabAddColour=Color.FromArgb(value);
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public int GrabSingleColour
		{
			get
			{
				return this._grabSingleColour.ToArgb();
			}
			set
			{
				if ( _grabSingleColour != Color.FromArgb(value)) 
				{
					_grabSingleColour=Color.FromArgb(value);
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public int SnapColour
		{
			get
			{
				return this._snapColour.ToArgb();
			}
			set
			{
				if ( _snapColour != Color.FromArgb(value)) 
				{
					_snapColour=Color.FromArgb(value);
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public bool ShowSnapCentre
		{
			get
			{
				return _showSnapCentre;
			}
			set
			{
				if (_showSnapCentre != value )
				{
					_showSnapCentre=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}


		public bool ShowSnapText
		{
			get
			{
				return _showSnapText;
			}
			set
			{
				if (_showSnapText != value )
				{
					_showSnapText=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}


		public bool ShowSnapBorder
		{
			get
			{
				return _showSnapBorder;
			}
			set
			{
				if (_showSnapBorder != value )
				{
					_showSnapBorder=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public bool SnapLinesActive
		{
			get
			{
				return _snapLinesActive;
			}
			set
			{
				if (_snapLinesActive != value )
				{
					// Snap lines and grid lines exclude each other. Turning snap on clears the
					// grid flag directly, without a separate event for the grid.
					if (value && _gridLinesActive)
						_gridLinesActive = false;

					_snapLinesActive=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public bool ProximityActive
		{
			get
			{
				return _proximityActive;
			}
			set
			{
				if (_proximityActive != value )
				{
					if (value && _gridLinesActive)
						_gridLinesActive = false;

					_proximityActive=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}
		
		public bool GridLinesActive
		{
			get
			{
				return _gridLinesActive;
			}

			set
			{
				// Turning the grid on clears both snap and proximity. Only the single event below
				// is raised for all three flags.
				if (_gridLinesActive != value)
				{
					if (value)
					{
						if (_snapLinesActive)
							_snapLinesActive=false;
						if (_proximityActive)
							_proximityActive=false;
					}

					_gridLinesActive=value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		public UnitType ActiveUnitType
		{
			get
			{
				return _unitType;
			}
			set
			{
				if (_unitType != value)
				{
					// The old unit is kept so the stored distances can be converted and passed to
					// listeners in the UnitChanged event.
					UnitType _fromUnitType = _unitType;

					_unitType = value;
					
					// Each conversion is rounded to two decimals, so switching back and forth can
					// drift. For example, 5 mm becomes 0.19685 inch, stored as 0.2, which returns
					// as 5.08 mm.
					_proximityActiveGapUn = (float)Math.Round(ConvertUnits(_fromUnitType, _unitType, _proximityActiveGapUn),2);
					_gridXUn = (float)Math.Round(ConvertUnits(_fromUnitType, _unitType, _gridXUn),2);
					_gridYUn = (float)Math.Round(ConvertUnits(_fromUnitType, _unitType, _gridYUn),2);

					RaiseEvent(new MainEventArgs(MainEventType.UnitChanged, _fromUnitType));
					
				}
			}
		}

		/// <summary>
		/// The pixel factor is 24 per inch. For example, 10 mm to pixel gives 10*24/25.4 ≈ 9.45.
		/// Any unit other than mm or inch falls through to the pixel branches.
		/// </summary>
		public static float ConvertUnits(UnitType fromUnit, UnitType toUnit, float value)
		{
			if (fromUnit == UnitType.mm)
			{
				if (toUnit == UnitType.mm)
					return value;
				else if (toUnit == UnitType.inch)
					return value / 25.4f;
				else
					return ((value * 24.0f) / 25.4f);
			}
			if (fromUnit == UnitType.inch)
			{
				if (toUnit == UnitType.mm)
					return (value * 25.4f);
				else if (toUnit == UnitType.inch)
					return value;
				else
					return value * 24.0f;
			}
			else
			{
				if (toUnit == UnitType.mm)
					return value * 25.4f / 24.0f;
				else if (toUnit == UnitType.inch)
					return value / 24.0f;
				else
					return value;
			}
		}
		
		/// <summary>
		/// Write-only, so the XML serializer does not store it, and Initialise resets it to 1 after
		/// loading.
		/// </summary>
		public float Scale
		{
			set
			{
				if (_zoomScale != value )
				{
				_zoomScale = (float)value;
					RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
				}
			}
		}

		#endregion
		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// The XML serializer calls this constructor before applying stored values, so these are
		/// the defaults for any setting missing from the XML.
		/// </summary>
		public Config ()
		{
			_zoomScale = (float)1;
			_unitType = UnitType.mm;

			_grabSingleColour = Color.Brown;
			_grabAddColour = Color.Blue;
			_snapColour = Color.Black;
			_gridLinesActive = false;

			_showSnapText = false;
			_defaultImageColour = Color.Red;

			#region Fields Defaults

			_showTooltips = true;
			_snapLinesActive = false;
			_proximityActive = false;
			_gridLinesActive = false;
			_showSnapCentre = false;
			_showSnapText = false;
			_showSnapBorder = true;
			_propertiesHide = false;
			_defaultFontName = "DefaultFont";
			_defaultFontSize = 10;
			_messageTimeout = 0;
			_showPropertyGrid = false;

			#endregion
		}

		#endregion

		#region Public Functions
		
		/// <summary>
		/// Fixed at 14 units times zoom, truncated. For example, zoom 1.5 gives 21.
		/// </summary>
		public int GetSnapRange()
		{
			return (int)((int)14 * _zoomScale);
		}

		public int GetGridX()
		{
			// The stored spacing is scaled by zoom, converted to pixels and rounded. For example,
			// 5 mm at zoom 2 gives 10 mm, about 9.45 px, so 9.
			return (int)Math.Round((double)ConvertUnits(ActiveUnitType,UnitType.pixel,(float)(_gridXUn * _zoomScale)));
		}

		public int GetGridY()
		{
			return (int)Math.Round((double)ConvertUnits(ActiveUnitType,UnitType.pixel,(float)(_gridYUn * _zoomScale)));
		}

		public int GetProximityActiveGap()
		{
			return (int)Math.Round((double)ConvertUnits(ActiveUnitType, UnitType.pixel, (float)(_proximityActiveGapUn * _zoomScale)));
		}

		public Size GetWorkArea()
		{
			// Uses the primary screen's working area, which excludes the taskbar.
			return new Size(SystemInformation.WorkingArea.Width, SystemInformation.WorkingArea.Height);
		}

		public float DisplayProximityGap
		{
			get
			{
				return _proximityActiveGapUn;
			}
			set
			{
				// These Display setters raise the event even when the value is unchanged.
				_proximityActiveGapUn = value;
				RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
			}
		}

		public float DisplayGridX
		{
			get
			{
				return _gridXUn;
			}
			set
			{
				_gridXUn = value;
				RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
			}
		}

		public float DisplayGridY
		{
			get
			{
				return _gridYUn;
			}
			set
			{
				_gridYUn = value;
				RaiseEvent(new MainEventArgs(MainEventType.ConfigChanged));
			}
		}

		/// <summary>
		/// Raises the event right away, so the new handler gets the current settings at once.
		/// Existing handlers are notified too.
		/// </summary>
		public void SubscribeToConfigData(MainEventHandler handler)
		{
			_configDataChanged += new MainEventHandler(handler);
			RaiseEvent(new MainEventArgs((MainEventType.ConfigChanged)));
		}

		#endregion

		#region Public Static Functions

		/// <summary>
		/// Takes the instance by ref because deserialisation replaces it with a new object, and
		/// handlers subscribed to the old one are not carried over.
		/// </summary>
		public static void Initialise( ref Config config)
		{
			string sXML=String.Empty;

			// Load Data
			_localConfigFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Zalleren\0645_ACE\Config.xml";
			
			try
			{
				if (File.Exists(_localConfigFileLocation))
				{
					// The true argument lets the reader detect the file's encoding from its byte
					// order mark. Loading into XmlDocument rejects malformed XML before
					// deserialisation.
					using (StreamReader sr = new StreamReader(_localConfigFileLocation,true))
					{
						XmlDocument xDocument = new XmlDocument();
						xDocument.Load(sr);
						sXML = xDocument.OuterXml;
					}
				}
			}
			catch (Exception)
			{
				// Any read or parse failure only logs and leaves sXML empty, which sends control
				// to the DataAccess fallback below.
				_logger.Info("LocalConfig.xml not found");
			}

			try
			{
				if (sXML.Equals(String.Empty)) 
				{
					sXML = new DataAccess().GetSetting("ActiveEditorData",false);

					if (sXML.Equals(String.Empty)) 
					{
						// Thrown inside the outer try, so it reaches the caller wrapped by the
						// catch below.
						throw new Exception ("Error SQL MasterData is no longer supported");
					}
				}

				// Deserialize logs and swallows its own errors, so on bad XML config keeps
				// whatever the caller passed in.
				Config.Deserialize(sXML,ref config);
				config.Scale=1;

			}
			catch(Exception ex)
			{
				throw new Exception("Error Deserialising XML from sXML=" + sXML, ex);
			}
		}

		public static void Save(Config config)
		{
			string xml=string.Empty;

			try
			{
				new DataAccess ();

				Config.Serialize(ref xml,config);

				// Writes to the path set by Initialise, overwriting the local file that Initialise
				// reads first next time.
				File.WriteAllText( _localConfigFileLocation, xml, System.Text.Encoding.UTF8);

			}
			catch(Exception ex)
			{
				throw new Exception("Error Saving SQLdata Activeeditordata XML=" + xml, ex);
			}
		}

		#endregion

		#region Serialisation

		public static void Serialize(ref string xml, Config config)
		{
			try 
			{
				// Uses the runtime type of the instance, whereas Deserialize always builds a plain
				// Config.
				XmlSerializer s = new XmlSerializer(config.GetType());

				StringWriter writer = new StringWriter();
				s.Serialize(writer, config);
				writer.Flush();
				xml = writer.ToString();
				writer.Close();
			}
			catch(Exception ex)
			{
				// Failures are only logged and xml stays as passed in, so callers see no exception
				// from here.
				_logger.Error("XML=", ex);
			}
		}


		public static void Deserialize(string xml, ref Config config)
		{
			try 
			{
				XmlSerializer s = new XmlSerializer(typeof(Config));

				StringReader updateReader = new StringReader(xml);

				config =  (Config)s.Deserialize(updateReader);

				updateReader.Close();
			}
			catch(Exception ex)
			{
				_logger.Error(xml, ex);
			}
		}

		#endregion
	}
}
