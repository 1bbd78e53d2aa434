/*
 * Provides the card designer's application menu as a DotNetBar item panel whose buttons either
 * raise a MainEvent for subscribers or do template work themselves. An owner subscribes through
 * IControlPanel.SubscribeToMainEvent and places the container returned by GetControl. Print, Print
 * Preview, Save, Close and Exit only forward a MainEventType. New, Open, Save As, Delete and
 * Export open a popup that gets a fresh picker control each time; its Finished callback acts on
 * the returned value and then collapses the popup. Delete, Export and Import call DataAccess and
 * CardDocument directly, moving templates between the database and XML files.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
	public class OfficeControlObject : UserControl, Zalleren.Net2.CardDesigner.IControlPanel
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Logger for this class; the export path is the only code here that writes to it.
		/// </summary>
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); private ItemPanel itemPanel1;
		private ItemContainer officeContainer;
		private ItemContainer itemContainer3;
		private ItemContainer itemContainer4;
		private ButtonItem cmdNew;
		private ButtonItem cmdTemplateList;
		private ButtonItem cmdSave;
		private ButtonItem cmdDeleteTemplate;
		private ButtonItem cmdPrint;
		private ButtonItem cmdClose;
		private ItemContainer itemContainer6;
		private ButtonItem cmdOptions;
		private ButtonItem cmdPrintPreview;
		private ButtonItem cmdSaveAs;
		/// <summary>
		/// Popup hosts for the picker controls; the matching PopupOpen handler replaces each one's
		/// Control on every opening.
		/// </summary>
		private ControlContainerItem newContainer;
		private ControlContainerItem openContainer;
		private ControlContainerItem deleteContainer;
		private ControlContainerItem saveAsContainer;
		private ButtonItem cmdExit;
		/// <summary>
		/// Both dialogs are set to *.xml; export uses the save dialog and import uses the open
		/// dialog.
		/// </summary>
		private SaveFileDialog saveFileDialog;
		private OpenFileDialog openFileDialog;
		private ButtonItem cmdExport;
		private ButtonItem cmdImport;
		private ControlContainerItem exportContainer;

		// Events raised
		private event MainEventHandler _mainEvent;

		// window
		private System.Windows.Forms.IWin32Window _win;

		/// <summary>
		/// The window passed in becomes the owner of the export save dialog and the import replace
		/// question. Captions are taken from Language after InitializeComponent, because
		/// InitializeComponent assigns its own literal texts and would otherwise overwrite them.
		/// </summary>
		public OfficeControlObject(System.Windows.Forms.IWin32Window win)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//set resource text
			_win = win;
			cmdNew.Text = Language.GetText("NewTemplate");
			cmdSave.Text = Language.GetText("Save");
			cmdSaveAs.Text = Language.GetText("SaveAs");
			cmdTemplateList.Text = Language.GetText("OpenTemplate");
			cmdImport.Text = Language.GetText("Import");
			cmdExport.Text = Language.GetText("Export");
			cmdOptions.Text = Language.GetText("Options");
			cmdExit.Text = Language.GetText("Exit");
			cmdDeleteTemplate.Text = Language.GetText("DeleteTemplate");
			cmdClose.Text = Language.GetText("Close");
			cmdPrint.Text = Language.GetText("Print");
			cmdPrintPreview.Text = Language.GetText("PrintPreview");
		}

		// implement the IControlPanel to receive the click event
		void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
		{
			// Handlers are added with +=, so several subscribers can each receive every command
			// raised below.
			_mainEvent += handler;
		}

		/// <summary>
		/// A new NewTemplate control is built on each opening, so nothing from the last choice
		/// carries over; its Finished event comes back to newForm_Finished.
		/// </summary>
		private void cmdNew_PopupOpen(object sender, DevComponents.DotNetBar.PopupOpenEventArgs e)
		{
			NewTemplate newForm = new NewTemplate();

			// add the event handler             
			newForm.Finished += new EventHandler(newForm_Finished);            
			// insert the control to the container
			newContainer.Control = newForm;
		}

		private void newForm_Finished(object data, EventArgs e)
		{
			if (data != null)
			{
				// The NewTemplate control returns its choice as a boxed TemplateType; the cast
				// throws if it sends any other type.
				TemplateType type = (TemplateType)data;

				_mainEvent(this, new MainEventArgs(MainEventType.NewTemplateSelected, type));
			}

			// The popup is collapsed whether or not data came back, so a finish with a value and
			// one without both close it.
			DevComponents.DotNetBar.BaseItem.CollapseAll(cmdNew);
		}

		private void cmdTemplateList_PopupOpen(object sender, DevComponents.DotNetBar.PopupOpenEventArgs e)
		{
			TemplateList openForm = new TemplateList();

			// add the event handler   
			openForm.Finished += new EventHandler(openForm_Finished);
			// insert the control to the container
			openContainer.Control = openForm;
		}

		private void openForm_Finished(object data, EventArgs e)
		{
			if (data != null)
			{
				// Only the entry's string form is passed on; loading the template is up to the
				// MainEvent subscriber.
				string templateName = data.ToString();
				_mainEvent(this, new MainEventArgs(MainEventType.LoadTemplate, templateName));
			}

			DevComponents.DotNetBar.BaseItem.CollapseAll(cmdTemplateList);
		}

		private void cmdDeleteTemplate_PopupOpen(object sender, DevComponents.DotNetBar.PopupOpenEventArgs e)
		{
			// The same TemplateList picker used for opening serves here, but its Finished event
			// goes to deleteForm_Finished.
			TemplateList openForm = new TemplateList();

			// add the event handler   
			openForm.Finished += new EventHandler(deleteForm_Finished);
			// insert the control to the container
			deleteContainer.Control = openForm;
		}

		private void deleteForm_Finished(object data, EventArgs e)
		{
			if (data != null)
			{
				string templateName = data.ToString();

				// Deletion runs here against the database directly; no MainEvent is raised and
				// this method asks for no confirmation.
				DataAccess da = new DataAccess();
				da.DeleteTemplate(templateName);
			}

			DevComponents.DotNetBar.BaseItem.CollapseAll(cmdDeleteTemplate);
		}

		private void cmdExport_PopupOpen(object sender, DevComponents.DotNetBar.PopupOpenEventArgs e)
		{
			// The export popup also uses TemplateList, with exportForm_Finished as its callback.
			TemplateList newForm = new TemplateList();

			// add the event handler   
			newForm.Finished += new EventHandler(exportForm_Finished);
			// insert the control to the container
			exportContainer.Control = newForm;
		}

		/// <summary>
		/// Handle the character string for the template name
		/// </summary>
		/// <param name="e"></param>
		public static void HandleTemplateNameChar(KeyPressEventArgs e)
		{
			// Setting Handled to true stops the key from reaching the text box; any other
			// character, including backspace, passes through. These are the same nine characters
			// that exportForm_Finished replaces.
			char key = e.KeyChar;

			// reject the characters that are not allowed in a file name
			switch (key)
			{
				case '"':
				case '*':
				case '/':
				case ':':
				case '<':
				case '>':
				case '?':
				case '\\':
				case '|':
					e.Handled = true;
					break;
			}
		}

		private void exportForm_Finished(object data, EventArgs e)
		{
			// Both locals are assigned only inside the try block; neither is read outside it.
			string filename, XMLDocument;

			if (data != null)
			{
				try
				{
					string templateName = data.ToString();
					// filename needs to be the template name with 
					// all of the nasty characters removed
					filename = templateName.Replace('/', '_');
					// Each reserved character becomes an underscore, so "Staff/Visitor" gives the
					// proposed name "Staff_Visitor.xml", while the unchanged templateName is still
					// used to load from the database.
					filename = filename.Replace('\\', '_');
					filename = filename.Replace('*', '_');
					filename = filename.Replace('<', '_');
					filename = filename.Replace('>', '_');
					filename = filename.Replace(':', '_');
					filename = filename.Replace('|', '_');
					filename = filename.Replace('?', '_');
					filename = filename.Replace('"', '_');

					saveFileDialog.FileName = filename + ".xml";

					// The dialog is owned by the window passed to the constructor.
					if (saveFileDialog.ShowDialog(_win) == DialogResult.OK)
					{
						// added the extra parameter to stop the file being set read only
						CardDocument doc = new CardDocument(templateName);
						doc.LoadDocumentFromDB();
						XMLDocument = doc.SaveDocumentToXml(true);

						// WriteAllText creates the file or replaces the contents of an existing
						// one.
						File.WriteAllText(saveFileDialog.FileName, XMLDocument);
					
						MessageBox.Show(Language.GetText("ExportTemplateSuccessful"), // template file was successfully created
							templateName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				catch (Exception ex)
				{
					// A failure in loading, serialising or writing is logged and reported with one
					// generic message, and the popup is still collapsed below.
					_logger.Error(ex);
					MessageBox.Show(Language.GetText("ExportTemplateFailed"), // export template failed 
						Language.GetText("Error"), // error
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			DevComponents.DotNetBar.BaseItem.CollapseAll(cmdExport);
		}


		private void cmdSaveAs_PopupOpen(object sender, DevComponents.DotNetBar.PopupOpenEventArgs e)
		{
			SaveAsTemplate saveForm = new SaveAsTemplate();

			// add the event handler   
			saveForm.Finished += new EventHandler(saveAsForm_Finished);
			// insert the control to the container
			saveAsContainer.Control = saveForm;
		}

		private void saveAsForm_Finished(object data, EventArgs e)
		{
			if (data != null)
			{
				string templateName = data.ToString();

				// Save As sends SaveTemplate with the new name, while cmdSave_Click sends the same
				// type with null, so the subscriber tells the two apart by the argument.
				_mainEvent(this, new MainEventArgs(MainEventType.SaveTemplate, templateName));
			}

			DevComponents.DotNetBar.BaseItem.CollapseAll(cmdSaveAs);
		}

		private void cmdPrintPreview_Click(object sender, System.EventArgs e)
		{
			// Print and preview carry a null argument; the MainEventType alone names the command.
			_mainEvent(this, new MainEventArgs(MainEventType.PrintPreview, null));			
		}

		private void cmdPrint_Click(object sender, System.EventArgs e)
		{
			_mainEvent(this, new MainEventArgs(MainEventType.Print, null));			
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			// Close and Exit use the MainEventArgs constructor that takes no argument.
			_mainEvent(this, new MainEventArgs(MainEventType.CloseTemplate));
		}

		private void cmdExit_Click(object sender, System.EventArgs e)
		{
			_mainEvent(this, new MainEventArgs(MainEventType.Exit));
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			_mainEvent(this, new MainEventArgs(MainEventType.SaveTemplate, null));
		}

		// don't use it currently
		void IControlPanel.MainCommand(object sender, MainEventArgs e)
		{
		}

		public object GetControl()
		{
			// The caller receives the inner ItemContainer holding the whole button tree, not this
			// UserControl.
			return officeContainer;
		}

		private void cmdOptions_Click(object sender, System.EventArgs e)
		{
			Options optForm = new Options();
			// configure form properties
			optForm.StartPosition = FormStartPosition.CenterParent;
			optForm.ShowDialog();
		}

		#region Clean up any resources being used.
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose; when disposing is false,
			// only the base class runs.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		public void Initialise()
		{
			return;
		}

		private void cmdImport_Click(object sender, System.EventArgs e)
		{
			FileInfo fileInfo = null;

			// create an instance of the data access class
			DataAccess dataAccess = new DataAccess();

			// dialog result for the import clear and overwrite
			DialogResult result;

			// string variable for the actual document file
			String document = string.Empty;

			// variable to hold the name of the card document to save without 
			// the extention
			string strSaveName = string.Empty;

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// Only the first selected file is imported. DataRowCollection.Contains needs a
					// primary key, so the template list is keyed on its name column before the
					// lookup. A file chosen as C:\Cards\Visitor.xml yields the name Visitor.
					if (openFileDialog.FileNames.GetLength(0) > 0)
					{
						// get the filename from the dialog box
						string fileName = openFileDialog.FileNames[0];

						// create a file object which can be sued for file information functions
						fileInfo = new FileInfo(fileName);

						// get the template file without the extention and also get the list
						// of template available currently
						DataTable templateList = dataAccess.GetTemplateList();

						// the list shows the template name as its caption, so it is keyed on that column
						templateList.PrimaryKey = new DataColumn[] {templateList.Columns[DataAccess.CARD_TEMPLATE_NAME_FIELD]};

						// get the template name without this without the extension
						strSaveName = fileInfo.Name.Replace(fileInfo.Extension, "");

						// check if the saveName already exists or not
						if (templateList.Rows.Contains(strSaveName))
						{
							// An existing name needs Yes to be overwritten; No leaves result at No
							// and nothing is imported.
							result = MessageBox.Show(_win, Language.GetText("ImportTemplateReplaceQuestion"),
								strSaveName, MessageBoxButtons.YesNo,
								MessageBoxIcon.Question);
						}
						else // if the template doesnt exist with this name it can be imported same as new name
						{
							// A name not yet in the list skips the question and goes straight to
							// the import.
							result = DialogResult.Yes;
						}

						// if yes is pressed
						if (result == DialogResult.Yes)
						{
							// Read the XML data file off disk.
							var fileText = File.ReadAllText(fileName);
	
							// Load the XML data into a string.
							string xml = fileText;
	
							// take the loaded xml and sync it to a new card document
							CardDocument cardDoc = new CardDocument(strSaveName);
							// The file is parsed into a CardDocument and serialised again, so the
							// database stores the output of SaveDocumentToXml(false), not the raw
							// file text; a parse failure goes to the catch below.
							cardDoc.LoadDocumentFromXml(xml);

							// save the card document to a xml string variable
							document = cardDoc.SaveDocumentToXml(false);
							// save the actual data to the database, extra overload function added to do this
							dataAccess.SaveTemplate(strSaveName, document);

							// show the user a message
							MessageBox.Show(Language.GetText("ImportTemplateSuccessful"), // template file was successfully created
								strSaveName, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
				}
				catch
				{
					// Any failure, from reading the file to saving it in the database, shows the
					// corrupted-template message formatted with the derived template name.
					MessageBox.Show(string.Format(Language.GetText("ImportTemplateFailed2"), Language.GetText("ImportTemplateCorrupted"), strSaveName),
						Language.GetText("Error"), // error
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Builds the item tree: officeContainer holds itemContainer3, whose itemContainer4 lists
		/// the ten template commands, and itemContainer6, which right-aligns Options and Exit. Each
		/// popup button owns one ControlContainerItem that its PopupOpen handler fills.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OfficeControlObject));
			this.itemPanel1 = new DevComponents.DotNetBar.ItemPanel();
			this.officeContainer = new DevComponents.DotNetBar.ItemContainer();
			this.itemContainer3 = new DevComponents.DotNetBar.ItemContainer();
			this.itemContainer4 = new DevComponents.DotNetBar.ItemContainer();
			this.cmdNew = new DevComponents.DotNetBar.ButtonItem();
			this.newContainer = new DevComponents.DotNetBar.ControlContainerItem();
			this.cmdTemplateList = new DevComponents.DotNetBar.ButtonItem();
			this.openContainer = new DevComponents.DotNetBar.ControlContainerItem();
			this.cmdSave = new DevComponents.DotNetBar.ButtonItem();
			this.cmdSaveAs = new DevComponents.DotNetBar.ButtonItem();
			this.saveAsContainer = new DevComponents.DotNetBar.ControlContainerItem();
			this.cmdExport = new DevComponents.DotNetBar.ButtonItem();
			this.exportContainer = new DevComponents.DotNetBar.ControlContainerItem();
			this.cmdImport = new DevComponents.DotNetBar.ButtonItem();
			this.cmdDeleteTemplate = new DevComponents.DotNetBar.ButtonItem();
			this.deleteContainer = new DevComponents.DotNetBar.ControlContainerItem();
			this.cmdPrint = new DevComponents.DotNetBar.ButtonItem();
			this.cmdPrintPreview = new DevComponents.DotNetBar.ButtonItem();
			this.cmdClose = new DevComponents.DotNetBar.ButtonItem();
			this.itemContainer6 = new DevComponents.DotNetBar.ItemContainer();
			this.cmdOptions = new DevComponents.DotNetBar.ButtonItem();
			this.cmdExit = new DevComponents.DotNetBar.ButtonItem();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// itemPanel1
			// 
			this.itemPanel1.BackgroundStyle.BackColor = System.Drawing.Color.White;
			this.itemPanel1.BackgroundStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.itemPanel1.BackgroundStyle.BorderBottomWidth = 1;
			this.itemPanel1.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(84)), ((System.Byte)(90)));
			this.itemPanel1.BackgroundStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.itemPanel1.BackgroundStyle.BorderLeftWidth = 1;
			this.itemPanel1.BackgroundStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.itemPanel1.BackgroundStyle.BorderRightWidth = 1;
			this.itemPanel1.BackgroundStyle.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
			this.itemPanel1.BackgroundStyle.BorderTopWidth = 1;
			this.itemPanel1.BackgroundStyle.Class = "";
			this.itemPanel1.BackgroundStyle.PaddingBottom = 1;
			this.itemPanel1.BackgroundStyle.PaddingLeft = 1;
			this.itemPanel1.BackgroundStyle.PaddingRight = 1;
			this.itemPanel1.BackgroundStyle.PaddingTop = 1;
			this.itemPanel1.ContainerControlProcessDialogKey = true;
			this.itemPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.itemPanel1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																					  this.officeContainer});
			this.itemPanel1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
			this.itemPanel1.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAE3给电子-X";
			this.itemPanel1.Location = new System.Drawing.Point(0, 0);
			this.itemPanel1.Name = "itemPanel1";
			this.itemPanel1.Size = new System.Drawing.Size(384, 384);
			this.itemPanel1.TabIndex = 0;
			this.itemPanel1.Text = "itemPanel1";
			// 
			// officeContainer
			// 
			this.officeContainer.BackgroundStyle.Class = "TabStripPanel";
			this.officeContainer.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
			this.officeContainer.Name = "officeContainer";
			this.officeContainer.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																							  this.itemContainer3,
																							  this.itemContainer6});
			// 
			// itemContainer3
			// 
			this.itemContainer3.BackgroundStyle.Class = "TabStripCustomizeArea";
			this.itemContainer3.ItemSpacing = 0;
			this.itemContainer3.Name = "itemContainer3";
			this.itemContainer3.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																							 this.itemContainer4});
			// 
			// itemContainer4
			// 
			this.itemContainer4.BackgroundStyle.Class = "OfficeRibbonContainerControl";
			this.itemContainer4.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
			this.itemContainer4.MinimumSize = new System.Drawing.Size(74, 0);
			this.itemContainer4.Name = "itemContainer4";
			this.itemContainer4.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																							 this.cmdNew,
																							 this.cmdTemplateList,
																							 this.cmdSave,
																							 this.cmdSaveAs,
																							 this.cmdExport,
																							 this.cmdImport,
																							 this.cmdDeleteTemplate,
																							 this.cmdPrint,
																							 this.cmdPrintPreview,
																							 this.cmdClose});
			// 
			// cmdNew
			// 
			this.cmdNew.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdNew.CanCustomize = false;
			this.cmdNew.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdNew.Icon")));
			this.cmdNew.Name = "cmdNew";
			this.cmdNew.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																					 this.newContainer});
			this.cmdNew.SubItemsExpandWidth = 15;
			this.cmdNew.Text = "N&ew Template";
			this.cmdNew.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.cmdNew_PopupOpen);
			// 
			// newContainer
			// 
			this.newContainer.AllowItemResize = true;
			this.newContainer.CanCustomize = false;
			this.newContainer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
			this.newContainer.Name = "newContainer";
			// 
			// cmdTemplateList
			// 
			this.cmdTemplateList.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdTemplateList.CanCustomize = false;
			this.cmdTemplateList.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdTemplateList.Icon")));
			this.cmdTemplateList.Name = "cmdTemplateList";
			this.cmdTemplateList.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																							  this.openContainer});
			this.cmdTemplateList.SubItemsExpandWidth = 15;
			this.cmdTemplateList.Text = "Open Templa&te";
			this.cmdTemplateList.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.cmdTemplateList_PopupOpen);
			// 
			// openContainer
			// 
			this.openContainer.AllowItemResize = true;
			this.openContainer.CanCustomize = false;
			this.openContainer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
			this.openContainer.Name = "openContainer";
			// 
			// cmdSave
			// 
			this.cmdSave.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdSave.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdSave.Icon")));
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.SubItemsExpandWidth = 15;
			this.cmdSave.Text = "&Save ";
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// cmdSaveAs
			// 
			this.cmdSaveAs.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdSaveAs.CanCustomize = false;
			this.cmdSaveAs.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdSaveAs.Icon")));
			this.cmdSaveAs.Name = "cmdSaveAs";
			this.cmdSaveAs.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																						this.saveAsContainer});
			this.cmdSaveAs.SubItemsExpandWidth = 15;
			this.cmdSaveAs.Text = "Sa&ve As...";
			this.cmdSaveAs.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.cmdSaveAs_PopupOpen);
			// 
			// saveAsContainer
			// 
			this.saveAsContainer.AllowItemResize = true;
			this.saveAsContainer.CanCustomize = false;
			this.saveAsContainer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
			this.saveAsContainer.Name = "saveAsContainer";
			// 
			// cmdExport
			// 
			this.cmdExport.BeginGroup = true;
			this.cmdExport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdExport.CanCustomize = false;
			this.cmdExport.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdExport.Icon")));
			this.cmdExport.Name = "cmdExport";
			this.cmdExport.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																						this.exportContainer});
			this.cmdExport.SubItemsExpandWidth = 15;
			this.cmdExport.Text = "E&xport";
			this.cmdExport.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.cmdExport_PopupOpen);
			// 
			// exportContainer
			// 
			this.exportContainer.AllowItemResize = true;
			this.exportContainer.CanCustomize = false;
			this.exportContainer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
			this.exportContainer.Name = "exportContainer";
			// 
			// cmdImport
			// 
			this.cmdImport.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdImport.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdImport.Icon")));
			this.cmdImport.Name = "cmdImport";
			this.cmdImport.SubItemsExpandWidth = 15;
			this.cmdImport.Text = "Import";
			this.cmdImport.Click += new System.EventHandler(this.cmdImport_Click);
			// 
			// cmdDeleteTemplate
			// 
			this.cmdDeleteTemplate.BeginGroup = true;
			this.cmdDeleteTemplate.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdDeleteTemplate.CanCustomize = false;
			this.cmdDeleteTemplate.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdDeleteTemplate.Icon")));
			this.cmdDeleteTemplate.Name = "cmdDeleteTemplate";
			this.cmdDeleteTemplate.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																								this.deleteContainer});
			this.cmdDeleteTemplate.SubItemsExpandWidth = 15;
			this.cmdDeleteTemplate.Text = "Delete Temp&late";
			this.cmdDeleteTemplate.PopupOpen += new DevComponents.DotNetBar.DotNetBarManager.PopupOpenEventHandler(this.cmdDeleteTemplate_PopupOpen);
			// 
			// deleteContainer
			// 
			this.deleteContainer.AllowItemResize = true;
			this.deleteContainer.CanCustomize = false;
			this.deleteContainer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
			this.deleteContainer.Name = "deleteContainer";
			// 
			// cmdPrint
			// 
			this.cmdPrint.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdPrint.Image = ((System.Drawing.Image)(resources.GetObject("cmdPrint.Image")));
			this.cmdPrint.Name = "cmdPrint";
			this.cmdPrint.SubItemsExpandWidth = 15;
			this.cmdPrint.Text = "&Print";
			this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
			// 
			// cmdPrintPreview
			// 
			this.cmdPrintPreview.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdPrintPreview.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdPrintPreview.Icon")));
			this.cmdPrintPreview.Name = "cmdPrintPreview";
			this.cmdPrintPreview.SubItemsExpandWidth = 15;
			this.cmdPrintPreview.Text = "Print Preview";
			this.cmdPrintPreview.Click += new System.EventHandler(this.cmdPrintPreview_Click);
			// 
			// cmdClose
			// 
			this.cmdClose.BeginGroup = true;
			this.cmdClose.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdClose.Icon = ((System.Drawing.Icon)(resources.GetObject("cmdClose.Icon")));
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.SubItemsExpandWidth = 15;
			this.cmdClose.Text = "C&lose";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// itemContainer6
			// 
			this.itemContainer6.BackgroundStyle.Class = "TabStripCaptionArea";
			this.itemContainer6.HorizontalItemAlignment = DevComponents.DotNetBar.eHorizontalItemsAlignment.Right;
			this.itemContainer6.Name = "itemContainer6";
			this.itemContainer6.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
																							 this.cmdOptions,
																							 this.cmdExit});
			// 
			// cmdOptions
			// 
			this.cmdOptions.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdOptions.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
			this.cmdOptions.Image = ((System.Drawing.Image)(resources.GetObject("cmdOptions.Image")));
			this.cmdOptions.ImagePaddingHorizontal = 10;
			this.cmdOptions.ImagePaddingVertical = 8;
			this.cmdOptions.Name = "cmdOptions";
			this.cmdOptions.SubItemsExpandWidth = 15;
			this.cmdOptions.Text = "Options";
			this.cmdOptions.Click += new System.EventHandler(this.cmdOptions_Click);
			// 
			// cmdExit
			// 
			this.cmdExit.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
			this.cmdExit.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
			this.cmdExit.Image = ((System.Drawing.Image)(resources.GetObject("cmdExit.Image")));
			this.cmdExit.Name = "cmdExit";
			this.cmdExit.SubItemsExpandWidth = 15;
			this.cmdExit.Text = "E&xit";
			this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "XML Files (*.xml)|*.xml";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "XML Files (*.xml)|*.xml";
			// 
			// OfficeControlObject
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.itemPanel1);
			this.Name = "OfficeControlObject";
			this.Size = new System.Drawing.Size(384, 384);
			this.ResumeLayout(false);

		}
	}
}
