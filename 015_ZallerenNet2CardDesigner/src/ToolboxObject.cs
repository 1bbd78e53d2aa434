/*
 * A Windows Forms toolbox panel that fills three explorer-bar groups with draggable content items
 * and starts copy drags of them. On the Startup main event it reads a content-fields XML setting,
 * creates one BaseItem template per ContentType node, and adds a button holding that template to a
 * group chosen by its LiveData attribute. Left-dragging a button clones its template, applies the
 * default font and the current zoom scale, builds a cursor from the item's drawing, and starts the
 * drag. The zoom scale comes from ZoomScaleChanged events, and the cursor fields are shared
 * between CreateCursor and OnGiveFeedback.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Xml;
using System.Runtime.InteropServices;

using DevComponents.DotNetBar;

using log4net;

namespace Zalleren.Net2.CardDesigner
{	
	/// <summary>
	/// Summary description for ToolboxObject.
	/// </summary>
	public class ToolboxObject : System.Windows.Forms.UserControl, IControlPanel
	{
		
		private event MainEventHandler _mainEvent;
		

		private static readonly ILog _logger =
			LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
		/// <summary>
		/// Zoom applied to each dragged clone; starts at 1 and is replaced on each ZoomScaleChanged
		/// event.
		/// </summary>
		private float _currentScale;
		private Cursor _cursor;
		/// <summary>
		/// Native icon handle behind _cursor, kept so the next CreateCursor call can release it.
		/// </summary>
		private IntPtr _cursorIcon = IntPtr.Zero;

		[DllImport("user32.dll")]
		private static extern bool DestroyIcon( IntPtr handle );

		#region IContolPanel Members

		void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
		{
			_mainEvent += handler;
		}

		#endregion

		#region Constructor

		public ToolboxObject()
		{
			InitializeComponent();

			// Localized titles replace the designer's texts, so they must be set after
			// InitializeComponent.
			groupLiveContent.Text = Zalleren.ApplicationShared.Language.GetText( "cardlayout_live_content" );
			groupUserFields.Text = Zalleren.ApplicationShared.Language.GetText( "cardlayout_user_fields" );
			groupStatic.Text = Zalleren.ApplicationShared.Language.GetText( "cardlayout_static_content" );

			_cursor = null;

			_currentScale = 1F;

		}

		#endregion

		#region Decoded Content Fields


		 

		/// <summary>
		/// Each ContentType node needs a ContentType attribute holding a type name that
		/// Type.GetType can resolve and a LiveData attribute; StaticText goes to the user-fields
		/// group, Barcode to live content and Image to static, and a button with any other value is
		/// created but left out. Any failure is wrapped and rethrown, and buttons added before it
		/// stay in place.
		/// </summary>
		private void DecodeContentFields(string sXml)
		{
			// decode our xml into content fields
            
			try
			{                
				string exException = string.Empty;

				DataAccess dataAccess = new DataAccess();
                System.Xml.XmlDocument docContentTypes = new XmlDocument();
                

				docContentTypes.LoadXml(sXml);

				foreach (XmlNode node in (docContentTypes.SelectNodes("/ContentTypes/ContentType")) )
				{
					ButtonItem button = new ButtonItem();
				
					button.HotTrackingStyle = DevComponents.DotNetBar.eHotTrackingStyle.Image;

					BaseItem item = (BaseItem )Activator.CreateInstance(Type.GetType( node.Attributes["ContentType"].Value ) );
			
					CardDocument.ExtractProperties( node, item, Config.UnitType.Centimeter);

					button.Text = item.GetLabelText();


					// The tagged item is only a template; each drag clones it, so the template
					// itself is never handed out.
					button.Tag = item;

					button.MouseMove += new MouseEventHandler( this.buttonItem_MouseMove );

					exException = node.Attributes["LiveData"].Value;
					if (exException == "StaticText" )
						this.groupUserFields.SubItems.Add( button );
					else if (exException == "Barcode" )
						this.groupLiveContent.SubItems.Add( button );
					else if (exException == "Image" )
						this.groupStatic.SubItems.Add( button );
									
				}
			}
			catch ( Exception exception )
			{
				throw new Exception("Error decoding content fields", exception);
			}

		}
		#endregion
		#region Initialise



		private void Initialise()
		{
			string contentFieldsXml = string.Empty;
			try
			{
				// get the Content fields
				contentFieldsXml = new DataAccess().GetSetting("CardContentFields", false );
				// An empty setting throws here, and the catch below wraps it again with the XML
				// appended.
				if (contentFieldsXml.Equals(string.Empty) )
					throw new Exception("Invalid Content Fields returned from database");


				// decode the content fields
				DecodeContentFields( contentFieldsXml);
						
			}
			catch (Exception exception)
			{
				throw new Exception( "ToolboxObject.Initialise() error combining XML for Group and XML for ContentFields (200302). XML is as follows: " + contentFieldsXml, exception);
			}
		}
		#endregion

		/// <summary>
		/// Exceptions are logged rather than rethrown, so a failed Startup leaves the toolbox empty
		/// or partly filled. ZoomScaleChanged needs a boxed float in Data; any other type throws,
		/// is logged, and the scale stays as it was.
		/// </summary>
		void IControlPanel.MainCommand(object sender, MainEventArgs args)
		{
            
			try
			{
				switch( args.MainEvent )
				{
					case MainEventType.Startup:
						Initialise();
						break;
					case MainEventType.ZoomScaleChanged:
						_currentScale = (float)args.Data;
						break;
					default:
						break;
				}
			}
			catch ( Exception exception )
			{
				_logger.Error( args.ToString(), exception );
			}
			
		}


		#region Clone



		/// <summary>
		/// Runs on every mouse move over a button; a drag starts only while the left button is
		/// held, and DoDragDrop returns only when the drag ends.
		/// </summary>
		private void buttonItem_MouseMove(object sender, MouseEventArgs e)
		{
			ButtonItem item = sender as ButtonItem;
			this.Cursor = Cursors.SizeAll;

			try
			{
				if (item != null && (e.Button & MouseButtons.Left) == MouseButtons.Left)
				{
					BaseItem itemClone = ( (BaseItem) item.Tag ).Clone();
									
					// Only items whose font-name property is non-empty get the configured default
					// font.
					if ( !itemClone.GetProperty( PropertyType.FontName ).Equals( string.Empty ) )
					{
						itemClone.SetProperty( PropertyType.FontName, MainHandler.Config.DefaultFontName );
					}

					itemClone.SetZoomScale( _currentScale );

					DragHandler.DragObject dragObject = new DragHandler.DragObject();
					dragObject.BaseItem = itemClone;
					dragObject.DragMode = DragHandler.DragMode.Content;

					CreateCursor( itemClone );

					this.DoDragDrop( dragObject, DragDropEffects.Copy);
				}
			}
			catch (Exception exception)
			{
				_logger.Error( "Could not clone dragged control: " + item.Name, exception );
			}
		}


		#endregion

		#region CreateCursor

		/// <summary>
		/// While a drag is running, the cursor built by CreateCursor replaces the system drag
		/// cursors.
		/// </summary>
		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
			
			if (_cursor != null)
			{
				Cursor.Current = _cursor;
				e.UseDefaultCursors = false;
			}
		}

		/// <summary>
		/// Releases the previous cursor and icon first, so each drag keeps only one native icon
		/// alive.
		/// </summary>
		protected void CreateCursor( BaseItem item )
		{
			if (_cursor != null)
			{
				_cursor.Dispose();
				_cursor = null;
			}
			if (_cursorIcon != IntPtr.Zero)
			{
				// user32 is only on Windows; Mono has no DestroyIcon and throws for it.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					DestroyIcon( _cursorIcon );
				_cursorIcon = IntPtr.Zero;
			}

			// The bitmap is twice the item's size and the item is drawn at offset (Width, Height);
			// for a 40x20 item that gives an 80x40 bitmap with the item's top-left corner at its
			// centre.
			Bitmap b = new Bitmap( item.Width * 2, item.Height * 2 );
			
			item.LocationX = item.Width;
			item.LocationY = item.Height;
			Graphics objGraphics = Graphics.FromImage( b );
			
			item.Draw( objGraphics );

			// Disposing the bitmap does not free this handle, so it is kept and destroyed on the
			// next call.
			IntPtr ptr = b.GetHicon();
			_cursorIcon = ptr;
			_cursor = new Cursor( ptr);
			_cursor.Draw(objGraphics, new Rectangle() );
			objGraphics.Dispose();
			b.Dispose();
		}


		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Code generated by the Windows Form Designer

        private IContainer components;
        private ExplorerBar explorerGroupBar;
        private ExplorerBarGroupItem groupLiveContent;
		private ExplorerBarGroupItem groupStatic;
		private ExplorerBarGroupItem groupUserFields;


        
		/// <summary>
		/// Designer layout: the groups are added in the order static, live content, user fields,
		/// and the constructor then replaces their titles.
		/// </summary>
		private void InitializeComponent()
		{
         
			
			this.groupStatic = new DevComponents.DotNetBar.ExplorerBarGroupItem();
			this.groupLiveContent = new DevComponents.DotNetBar.ExplorerBarGroupItem();
			this.groupUserFields = new DevComponents.DotNetBar.ExplorerBarGroupItem();

			this.explorerGroupBar = new DevComponents.DotNetBar.ExplorerBar();
			((System.ComponentModel.ISupportInitialize)(this.explorerGroupBar)).BeginInit();
			this.SuspendLayout();

				    
			this.groupLiveContent.TitleHotStyle.BackColor = System.Drawing.Color.White;
			this.groupLiveContent.TitleHotStyle.BackColor2 = Color.FromArgb( 194, 178, 101);

			this.groupLiveContent.TitleHotStyle.CornerDiameter = 4;
			this.groupLiveContent.TitleHotStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
			this.groupLiveContent.TitleHotStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;

            this.groupUserFields.TitleHotStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
			this.groupUserFields.TitleHotStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;
			this.groupUserFields.TitleHotStyle.TextColor = System.Drawing.Color.FromArgb( 214, 208, 188);
			this.groupUserFields.TitleStyle.BackColor = System.Drawing.Color.White;
			this.groupUserFields.TitleStyle.BackColor2 = Color.FromArgb( 194, 178, 101);
			this.groupUserFields.TitleStyle.CornerDiameter = 4;
			this.groupUserFields.TitleStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
			this.groupUserFields.TitleStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;
			this.groupUserFields.TitleStyle.TextColor = System.Drawing.Color.FromArgb( 244, 253, 255);
			this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
			this.groupLiveContent.TitleHotStyle.TextColor = System.Drawing.Color.FromArgb( 214, 208, 188);
			this.groupLiveContent.TitleStyle.BackColor = System.Drawing.Color.White;
			this.groupLiveContent.TitleStyle.BackColor2 = Color.FromArgb( 194, 178, 101);
			this.groupLiveContent.TitleStyle.CornerDiameter = 4;
			this.groupLiveContent.TitleStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
			this.groupStatic.BackStyle.BorderRightWidth = 1;
			this.groupStatic.CanCustomize = false;
			this.groupStatic.Cursor = System.Windows.Forms.Cursors.Default;
			this.groupStatic.Expanded = true;
			this.groupStatic.Name = "groupBarge";
			this.groupUserFields.BackStyle.BorderColor = System.Drawing.Color.White;
			this.groupUserFields.BackStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupUserFields.BackStyle.BorderLeftWidth = 1;
			this.groupUserFields.BackStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupUserFields.BackStyle.BorderRightWidth = 1;
			this.groupLiveContent.Expanded = true;
			this.groupLiveContent.Name = "groupCombinedData";
			this.groupLiveContent.StockStyle = DevComponents.DotNetBar.eExplorerBarStockStyle.RoundRectangle;
			this.groupLiveContent.Tag = "CONTENT";
			this.groupLiveContent.Text = "Data";
			this.groupUserFields.Tag = "CONTENT";
			this.groupUserFields.Text = "Content Fields";
			this.groupUserFields.TitleHotStyle.BackColor = System.Drawing.Color.White;
			this.groupUserFields.TitleHotStyle.BackColor2 = Color.FromArgb( 194, 178, 101);
			this.groupUserFields.TitleHotStyle.CornerDiameter = 4;
			this.groupStatic.BackStyle.BorderBottomWidth = 1;
			this.groupStatic.BackStyle.BorderColor = System.Drawing.Color.White;
			this.groupStatic.BackStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupStatic.BackStyle.BorderLeftWidth = 1;
			this.groupStatic.BackStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupUserFields.CanCustomize = false;
			this.groupUserFields.Cursor = System.Windows.Forms.Cursors.Default;
			this.groupUserFields.Expanded = true;
			this.groupUserFields.Name = "groupUserFields";
			this.groupUserFields.StockStyle = DevComponents.DotNetBar.eExplorerBarStockStyle.RoundRectangle;
			this.groupStatic.TitleHotStyle.CornerDiameter = 4;
			this.groupStatic.TitleHotStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
			this.groupStatic.TitleHotStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;
			this.groupStatic.TitleHotStyle.TextColor = System.Drawing.Color.FromArgb( 214, 208, 188);
			this.groupStatic.TitleStyle.BackColor = System.Drawing.Color.White;
			this.groupStatic.StockStyle = DevComponents.DotNetBar.eExplorerBarStockStyle.RoundRectangle;
			this.groupStatic.Tag = "CONTENT";
			this.groupStatic.Text = "Image";
            
			this.groupStatic.TitleHotStyle.BackColor = System.Drawing.Color.White;
			this.groupStatic.TitleHotStyle.BackColor2 = Color.FromArgb( 194, 178, 101);
			this.explorerGroupBar.Tag = "CONTENT";
			this.explorerGroupBar.Text = "Account ToolBox";
            this.explorerGroupBar.ThemeAware = true;
			this.groupStatic.BackStyle.BackColor = Color.FromArgb( 248, 195, 101);
			this.groupStatic.BackStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
			
			this.explorerGroupBar.AccessibleRole = System.Windows.Forms.AccessibleRole.Client;
			this.explorerGroupBar.AllowDrop = true;
			this.explorerGroupBar.BackColor = System.Drawing.SystemColors.Control;
			this.explorerGroupBar.BackStyle.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemBackground;
			this.explorerGroupBar.BackStyle.BackColorGradientAngle = 49;
			this.groupStatic.TitleStyle.BackColor2 = Color.FromArgb( 194, 178, 101);
			this.groupStatic.TitleStyle.CornerDiameter = 4;
			this.groupStatic.TitleStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Square;
			this.groupStatic.TitleStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;
			this.groupStatic.TitleStyle.TextColor = System.Drawing.Color.FromArgb( 244, 253, 255);
			
            this.groupLiveContent.BackStyle.BackColor = Color.FromArgb( 248, 195, 101);
			this.groupLiveContent.BackStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupLiveContent.BackStyle.BorderBottomWidth = 1;
			this.groupLiveContent.BackStyle.BorderColor = System.Drawing.Color.White;
			this.groupLiveContent.BackStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.explorerGroupBar);
			this.Name = "ToolboxObject";
			this.Size = new System.Drawing.Size( 198, 227);
			((System.ComponentModel.ISupportInitialize)(this.explorerGroupBar)).EndInit();
			this.explorerGroupBar.Location = new System.Drawing.Point(0, 0);
			this.explorerGroupBar.Name = "ExplorerGroupBar";
			this.explorerGroupBar.Size = new System.Drawing.Size( 198, 227);
			this.explorerGroupBar.StockStyle = DevComponents.DotNetBar.eExplorerBarStockStyle.RoundRectangle;
			this.explorerGroupBar.TabIndex = 0;
			this.groupLiveContent.BackStyle.BorderLeftWidth = 1;
			this.groupLiveContent.BackStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupLiveContent.BackStyle.BorderRightWidth = 1;
			this.groupLiveContent.CanCustomize = false;
			this.groupLiveContent.Cursor = System.Windows.Forms.Cursors.Default;
			this.groupLiveContent.TitleStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Square;
			this.groupLiveContent.TitleStyle.TextColor = System.Drawing.Color.FromArgb( 244, 253, 255);
			this.groupUserFields.BackStyle.BackColor = Color.FromArgb( 248, 195, 101);
			this.groupUserFields.BackStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.groupUserFields.BackStyle.BorderBottomWidth = 1;
			this.explorerGroupBar.GroupImages = null;
			this.explorerGroupBar.Groups.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.groupStatic,
            this.groupLiveContent,
            this.groupUserFields});
			this.explorerGroupBar.Images = null;
			this.explorerGroupBar.BackStyle.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemBackground;
			this.explorerGroupBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
