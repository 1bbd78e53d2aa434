/*
 * Holds one card design as an ordered list of display items, whose order is their z-order,
 * together with a CardReference that all items share and that collects the locations of card
 * items. SaveDocumentToXml writes a root carrying the active unit type, optionally the images that
 * items refer to as base64, and then each item's type name and non-empty properties;
 * SaveDocumentToDB stores that string under the document name. LoadDocumentFromXml reverses this:
 * it saves embedded images to the data store, recreates each item by its type name, applies and
 * unit-converts its properties, and places it with AddDisplayItem. LoadNewData seeds a blank card
 * from a template size.
 */
namespace Zalleren.Net2.CardDesigner
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Xml;

    using log4net;

    /// <summary>
    /// Class CardDocument.
    /// </summary>
    public class CardDocument
    {
        /// <summary>
        /// The _logger
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The _card reference
        /// </summary>
        private CardReference _cardReference;

        /// <summary>
        /// The _display items
        /// </summary>
        private List<BaseItem> _displayItems;

        /// <summary>
        /// The _doc name
        /// </summary>
        private string _docName;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardDocument"/> class.
        /// </summary>
        /// <param name="docName">Name of the document.</param>
        public CardDocument(string docName)
        {
            // Each document starts with no items and its own CardReference; the name given here is
            // the key used by SaveDocumentToDB and LoadDocumentFromDB and appears in their error
            // messages.
            this._displayItems = new List<BaseItem>();
            this._cardReference = new CardReference();
            this._docName = docName;
        }

        /// <summary>
        /// Gets the card reference.
        /// </summary>
        /// <value>The card reference.</value>
        public CardReference CardRef
        {
            get
            {
                // The object returned is replaced on every LoadDocumentFromXml call, so a
                // reference obtained before a load is not the one that loaded items point to.
                return this._cardReference;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return this._docName;
            }

            set
            {
                // Changing the name only changes which template the database methods read and
                // write; nothing already stored is renamed.
                this._docName = value;
            }
        }

        /// <summary>
        /// Saves the document to xml.
        /// </summary>
        /// <param name="includeImages">If set to <c>true</c> include the images in the file.</param>
        /// <returns>XML string.</returns>
        public string SaveDocumentToXml(bool includeImages)
        {
            // The writer appends into this builder, so its contents become the returned XML;
            // because a StringWriter is the target, the XML declaration names UTF-16 as the
            // encoding.
            StringBuilder docStringBuilder = new StringBuilder();

            try
            {
                XmlTextWriter xmlWriter =
                    new XmlTextWriter(new StringWriter(docStringBuilder));
                xmlWriter.WriteStartDocument();
                xmlWriter.Formatting = Formatting.Indented;

                // Write Root Element 
                xmlWriter.WriteStartElement("CardItemData");

                // Unit Info
                xmlWriter.WriteAttributeString("UnitType", MainHandler.Config.ActiveUnitType.ToString());

                // The image block is written as a child of the root ahead of DisplayItems;
                // ExtractReferencedImages reads it back from CardItemData/RiskMapImages.
                if (includeImages)
                {
                    this.AddReferencedImages(xmlWriter);
                }

                // Item Data
                xmlWriter.WriteStartElement("DisplayItems");

                // Items are written in list order; on load each one passes through AddDisplayItem,
                // which may place it by its behaviour rather than by its position here.
                foreach (BaseItem item in this.GetDisplayItems())
                {
                    // START DISPLAY ITEM ELEMENT
                    xmlWriter.WriteStartElement("DisplayItem");

                    // START CONTENT TYPE ATTRIBUTE
                    xmlWriter.WriteStartAttribute("DisplayItemType");
                    // The full type name is stored so that LoadDocumentFromXml can create the same
                    // class again with Type.GetType.
                    xmlWriter.WriteValue(item.GetType().ToString());
                    xmlWriter.WriteEndAttribute();
                    // END CONTENT TYPE ATTRIBUTE

                    // WRITE PROPERTIES
                    // Distinct: each property once, not again under its alias names.
                    foreach (PropertyType propType in Enum.GetValues(typeof(PropertyType)).Cast<PropertyType>().Distinct())
                    {
                        // Only non-empty values are written, so a property that reads as an empty
                        // string is absent from the file and is not set on load; a null value here
                        // would throw and abort the save.
                        string sPropValue = item.GetUnitProperty(propType);
                        if (!sPropValue.Equals(string.Empty))
                        {
                            xmlWriter.WriteStartElement("Property");

                            // START ID ATTRIBUTE
                            xmlWriter.WriteStartAttribute("PropertyName");
                            xmlWriter.WriteValue(propType.ToString());
                            xmlWriter.WriteEndAttribute();
                            // END ID ATTRIBUTE

                            // START TYPE ATTRIBUTE
                            xmlWriter.WriteStartAttribute("PropertyValue");
                            xmlWriter.WriteValue(sPropValue);
                            xmlWriter.WriteEndAttribute();
                            // END TYPE ATTRIBUTE

                            // CLOSE PROPERTY
                            xmlWriter.WriteEndElement();
                        }
                    }

                    // END DISPLAY ITEM ELEMENT
                    xmlWriter.WriteEndElement();
                }

                // Close DisplayItems element
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndDocument();
            }
            catch (Exception ex)
            {
                // Errors are logged and then thrown again, so partial XML is never returned.
                _logger.Error("Save Document to xml: " + this._docName, ex);
                throw;
            }

            return docStringBuilder.ToString();
        }

        /// <summary>
        /// Adds the referenced images.
        /// </summary>
        /// <param name="wr">The writer.</param>
        /// <exception cref="System.Exception">Add Referenced Images.</exception>
        private void AddReferencedImages(XmlTextWriter wr)
        {
            // Each item whose DataValue property is non-empty and is not the text PictureBox gets
            // one RiskMapImage element holding that name, the item's DataType and the image bytes
            // fetched by that name; two items naming the same image produce two elements.
            byte[] data = default(byte[]);
            DataAccess manager = new DataAccess();
            string imagename = string.Empty;

            try
            {
                wr.WriteStartElement("RiskMapImages");

                foreach (var item in this.GetDisplayItems())
                {
                    imagename = item.GetProperty(PropertyType.DataValue);
                    if (imagename != string.Empty)
                    {
                        if (imagename != "PictureBox")
                        {
                            wr.WriteStartElement("RiskMapImage");

                            // DataValue Attribute
                            wr.WriteStartAttribute("DataValue");
                            wr.WriteValue(imagename);
                            wr.WriteEndAttribute();

                            // DataType Attribute
                            wr.WriteStartAttribute("DataType");

                            // Only the first row returned is used; if the lookup returns no rows
                            // this throws, and the catch below wraps it with the name being
                            // processed. The fetch happens while the DataType attribute is open,
                            // so a failure here ends the whole save.
                            data = (byte[])manager.GetGeneralImage(imagename).Rows[0]["Data"];
                            wr.WriteValue(item.GetProperty(PropertyType.DataType));
                            wr.WriteEndAttribute();

                            // The bytes become the element's text as base64, which
                            // ExtractReferencedImages decodes from InnerText.
                            wr.WriteBase64(data, 0, data.Length);
                            wr.WriteEndElement();
                        }
                    }
                }

                wr.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Wrapped here, then logged and rethrown by SaveDocumentToXml, so one missing
                // image stops the whole save.
                throw new Exception("Add Referenced Images" + imagename.ToString(), ex);
            }
        }

        /// <summary>
        /// Saves the document to database.
        /// </summary>
        public void SaveDocumentToDB()
        {
            try
            {
                DataAccess dal = new DataAccess();
                // Images are always embedded in the database copy, so the stored template carries
                // what ExtractReferencedImages needs to restore them on load.
                string xmlToSave = this.SaveDocumentToXml(true);
                dal.SaveTemplate(this._docName, xmlToSave);
            }
            catch (Exception ex)
            {
                // Failures are logged and thrown again, so callers can tell that nothing was saved.
                _logger.Error("Save document to DB: " + this._docName, ex);
                throw;
            }
        }

        /// <summary>
        /// Loads the new data.
        /// </summary>
        /// <param name="newTemplate">The new template.</param>
        public void LoadNewData(TemplateType newTemplate)
        {
            // Adds one CardItem per side, labelled Text and, when double sided, Text2. Positions
            // are derived in pixels from the template size and converted in AddNewCardItem;
            // horizontal templates use Width as the item width, while vertical ones swap the two
            // so Height becomes the width.
            if (newTemplate.Horizontal)
            {
                if (newTemplate.DoubleSided)
                {
                    // Double sided horizontal
                    CardItem itemData = new CardItem();
                    itemData.SetProperty(PropertyType.CardText, "Text");
                    // With Width 85 and Height 52, the first rectangle is at x 850 and y 52 * 11 /
                    // 2 = 286, sized 85 by 52; the second is at x 850 and y 52 * 8 / 2 = 208.
                    AddNewCardItem(
                        /* location */ new RectangleF(
                            newTemplate.Width * 10 / 1,
                            newTemplate.Height * 11f / 2,
                            newTemplate.Width,
                            newTemplate.Height),
                        /* item */ itemData);

                    itemData = new CardItem();
                    itemData.SetProperty(PropertyType.CardText, "Text2");
                    AddNewCardItem(
                        /* location */ new RectangleF(
                            newTemplate.Width * 10 / 1,
                            newTemplate.Height * 8 / 2,
                            newTemplate.Width,
                            newTemplate.Height),
                        /* item */ itemData);
                }
                else
                {
                    // Horizontal
                    CardItem itemData = new CardItem();
                    itemData.SetProperty(PropertyType.CardText, "Text");
                    // Single sided horizontal: for an 85 by 52 template the rectangle starts at
                    // 850, 520 and is 85 by 52.
                    AddNewCardItem(
                        /* location */ new RectangleF(
                            newTemplate.Width * 10 / 1,
                            newTemplate.Height * 10 / 1,
                            newTemplate.Width,
                            newTemplate.Height),
                        /* item */ itemData);
                }
            }
            else
            {
                if (newTemplate.DoubleSided)
                {
                    CardItem itemData = new CardItem();
                    itemData.SetProperty(PropertyType.CardText, "Text");

                    // Vertical double sided: for Width 85 and Height 52, x is 52 * 12 / 13 = 48
                    // and y is 850, and the item is 52 wide by 85 high; the second item moves x to
                    // 52 * 8 / 2 = 208.
                    AddNewCardItem(
                        new RectangleF(
                            newTemplate.Height * 12f / 13,
                            newTemplate.Width * 10 / 1,
                            newTemplate.Height,
                            newTemplate.Width),
                        itemData);

                    itemData = new CardItem();
                    itemData.SetProperty(PropertyType.CardText, "Text2");

                    AddNewCardItem(
                        new RectangleF(
                            newTemplate.Height * 8 / 2,
                            newTemplate.Width * 10 / 1,
                            newTemplate.Height,
                            newTemplate.Width),
                        itemData);
                }
                else
                {
                    // Vertical Single Sided
                    CardItem itemData = new CardItem();
                    itemData.SetProperty(PropertyType.CardText, "Text");
                    // Single vertical: for the same template, x 520, y 850, sized 52 by 85.
                    AddNewCardItem(
                        new RectangleF(
                            newTemplate.Height * 10 / 1,
                            newTemplate.Width * 10 / 1,
                            newTemplate.Height,
                            newTemplate.Width),
                        itemData);
                }
            }
        }

        /// <summary>
        /// Adds the new card item.
        /// </summary>
        /// <param name="rect">The rect.</param>
        /// <param name="item">The item.</param>
        private void AddNewCardItem(RectangleF rect, BaseItem item)
        {
            // The rectangle is taken as pixels and converted to the active unit type, so items
            // built here hold values in the same unit that SaveDocumentToXml records in the
            // UnitType attribute.
            item.DisplayHeight = Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, rect.Height);
            item.DisplayWidth = Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, rect.Width);
            item.DisplayLocationX = Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, rect.Left);
            item.DisplayLocationY = Config.ConvertUnits(Config.UnitType.pixel, MainHandler.Config.ActiveUnitType, rect.Top);
            // The item gets this document's CardReference, and its location is added to that
            // reference before the item joins the list, the same step LoadDocumentFromXml takes
            // for loaded CardItems.
            item.CardRef = this._cardReference;

            // Update card reference
            this._cardReference.Add(item.LocationF);

            // Where the item lands in the list follows the behaviour rules in AddDisplayItem.
            this.AddDisplayItem(item);
        }

        /// <summary>
        /// Loads the document from XML.
        /// </summary>
        /// <param name="sXml">The xml string.</param>
        public void LoadDocumentFromXml(string sXml)
        {
            XmlDocument xDoc = default(XmlDocument);
            XmlNode nodeUnitTypeAtt = default(XmlNode);
            string sUnitType = default(string);
            new DataAccess();
            BaseItem item;

            // Set to default
            Config.UnitType docUnitType = Config.UnitType.pixel;

            // A fresh CardReference is set before parsing, but the item list is not cleared, so
            // loaded items are added after any already present; if loading fails part way, the
            // items added so far stay in the list.
            try
            {
                // Create new CardReference to work off for location calculation
                this._cardReference = new CardReference();

                // Update from SaveFile
                xDoc = new XmlDocument();
                // With no resolver, external resources such as a DTD are not fetched while the
                // string is parsed.
                xDoc.XmlResolver = null;
                // Malformed XML throws here and is wrapped by the catch with the document name;
                // after parsing, embedded images are saved to the data store before any item is
                // created.
                xDoc.LoadXml(sXml);

                // Image references for display items
                ExtractReferencedImages(xDoc);

                // Extract Unit Info
                nodeUnitTypeAtt = xDoc.SelectSingleNode("CardItemData").Attributes.GetNamedItem("UnitType");
                // When the attribute is absent the values are treated as pixels; a name that is
                // not a Config.UnitType member makes Enum.Parse throw and fails the load. A
                // missing CardItemData root makes the lookup above throw.
                if (nodeUnitTypeAtt != null)
                {
                    sUnitType = nodeUnitTypeAtt.Value;
                    docUnitType = (Config.UnitType)Enum.Parse(typeof(Config.UnitType), sUnitType);
                }

                // The // steps match DisplayItems and DisplayItem at any depth, not only as direct
                // children.
                foreach (XmlNode xmlReader in xDoc.SelectNodes("CardItemData//DisplayItems//DisplayItem"))
                {
                    // Get New Object
                    string sItemType = xmlReader.Attributes["DisplayItemType"].Value;
                    // The stored name has no assembly part, so Type.GetType finds it only in the
                    // calling assembly or the core library; a name that resolves to nothing, or to
                    // a type that is not a BaseItem, stops the load.
                    Type aType = Type.GetType(sItemType);
                    if (aType == null || !typeof(BaseItem).IsAssignableFrom(aType))
                    {
                        throw new InvalidOperationException("Unknown display item type: " + sItemType);
                    }

                    // The item type needs a public parameterless constructor; without one
                    // CreateInstance throws and the load fails.
                    item = (BaseItem)Activator.CreateInstance(aType);

                    // Set object references
                    item.CardRef = this._cardReference;

                    // Extract Unit properties
                    ExtractProperties(xmlReader, item, docUnitType);

                    item.SetZoomScale(8);

                    // Update CardReference for loading
                    if (aType.Equals(typeof(CardItem)))
                    {
                        // Only items whose exact type is CardItem add their location; subclasses
                        // and other item types do not.
                        this._cardReference.Add(item.LocationF);
                    }

                    this.AddDisplayItem(item);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from ExtractReferencedImages, reaches the caller
                // wrapped with the document name; LoadDocumentFromDB wraps it once more.
                throw new Exception("Document load from xml failed:" + this._docName + ":", ex);
            }
        }

        /// <summary>
        /// Loads the document from database.
        /// </summary>
        /// <exception cref="System.Exception">Document load failed.</exception>
        public void LoadDocumentFromDB()
        {
            DataAccess dal = new DataAccess();
            string xmlString = string.Empty;

            try
            {
                // Errors from the lookup or from the parse are wrapped again with this document's
                // name.
                xmlString = dal.GetTemplate(this._docName);
                this.LoadDocumentFromXml(xmlString);
            }
            catch (Exception ex)
            {
                throw new Exception("Document load failed:" + this._docName + ".", ex);
            }
        }

        /// <summary>
        /// Extracts the referenced images.
        /// </summary>
        /// <param name="xDoc">The x document.</param>
        /// <exception cref="System.Exception">Extracting Referenced Images.</exception>
        private void ExtractReferencedImages(XmlDocument xDoc)
        {
            DataAccess dal = new DataAccess();

            string imageName = string.Empty;

            string dataType = string.Empty;

            try
            {
                // Each image is decoded from base64, turned into a Bitmap and saved under its
                // DataValue name, while DataType is read only for the error message. An element
                // missing either attribute, or whose text is not valid base64 image data, throws
                // and is wrapped with the values read so far.
                foreach (XmlNode xmlNode in xDoc.SelectNodes("CardItemData/RiskMapImages/RiskMapImage"))
                {
                    dataType = xmlNode.Attributes["DataType"].Value;
                    imageName = xmlNode.Attributes["DataValue"].Value;

                    // Create ImageData ref if doesnt exist
                    Bitmap bmp = (Bitmap)Image.FromStream(new MemoryStream(Convert.FromBase64String(xmlNode.InnerText)));

                    // This runs for every embedded image on each load; what happens to an existing
                    // image of the same name is decided by SaveGeneralImage.
                    dal.SaveGeneralImage(imageName, bmp);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Extracting Referenced Images {0} {1}.", imageName, dataType), ex);
            }
        }

        /// <summary>
        /// Loads the properties.
        /// </summary>
        /// <param name="displayItemNode">The display item node.</param>
        /// <param name="item">The item.</param>
        /// <param name="docUnitType">Type of the document unit.</param>
        public static void ExtractProperties(XmlNode displayItemNode, BaseItem item, Config.UnitType docUnitType)
        {
            string sPropName = string.Empty;
            string sPropValue = string.Empty;
            PropertyType propType = PropertyType.None;

            // Properties are applied in file order, and then UpdateUnitType converts the item from
            // the file's unit to the active one; names that are not PropertyType members, matched
            // case-sensitively, are skipped.
            try
            {
                foreach (XmlNode propXml in displayItemNode.SelectNodes("Property"))
                {
                    // Reset on each pass so that the error message shows None when a failure comes
                    // before the name is parsed.
                    propType = PropertyType.None;
                    sPropName = propXml.Attributes["PropertyName"].Value;
                    sPropValue = propXml.Attributes["PropertyValue"].Value;
                    if (Enum.IsDefined(typeof(PropertyType), sPropName))
                    {
                        propType = (PropertyType)Enum.Parse(typeof(PropertyType), sPropName);
                        item.SetUnitProperty(propType, sPropValue);
                    }
                }

                // Runs once after all properties are set, so the conversion sees the full set of
                // values.
                item.UpdateUnitType(docUnitType, MainHandler.Config.ActiveUnitType);
            }
            catch (Exception ex)
            {
                // Errors are only logged, not thrown: the item keeps whatever was set before the
                // failure and, if the failure came before this point, is not converted to the
                // active unit type, yet the caller still adds it.
                string errorMsg = string.Format("Property failed to load {0}, {1}", propType.ToString(), sPropValue.ToString());
                _logger.Error(errorMsg, ex);
            }
        }

        /// <summary>
        /// Changes the z order.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="panelitem">The panelitem.</param>
        /// <returns><c>true</c> if changed, <c>false</c> otherwise.</returns>
        public bool ChangeZOrder(BaseItem item, PanelItemType panelitem)
        {
            // Returns true when the list was rearranged; BringFront and SendBack always report
            // true, even if the item ends up where it was, while BringForward and SendBackward
            // move the item only when its neighbour passes the behaviour check.
            int itemIndex = 0;
            bool fZChanged = false;

            if (item != null)
            {
                // Remove item
                itemIndex = this._displayItems.IndexOf(item);

                int zDestIndex = 0;

                // Insert item 
                switch (panelitem)
                {
                    // The item is removed and reinserted just before the first remaining item that
                    // cannot set MOVEABLESIZEABLE, or at the end if all can. Example: for A, B, C
                    // with C moved, A able and B not, C goes to index 1, giving A, C, B.
                    case PanelItemType.BringFront:
                        this._displayItems.Remove(item);
                        zDestIndex = 0;
                        for (zDestIndex = 0; zDestIndex < this._displayItems.Count; zDestIndex++)
                        {
                            BaseItem targetItem = this._displayItems[zDestIndex];
                            PropertyBehaviour iBehaviour = PropertyBehaviour.MOVEABLESIZEABLE;
                            if (!targetItem.CanSet(iBehaviour.ToString()))
                            {
                                break;
                            }
                        }

                        this._displayItems.Insert(zDestIndex, item);
                        fZChanged = true;
                        break;
                    // Swaps with the next item only if that item can set MOVEABLESIZEABLE.
                    // Example: for A, B, C with B moved and C able, removing B gives A, C, and
                    // inserting at 2 gives A, C, B.
                    case PanelItemType.BringForward:
                        if (itemIndex < (this._displayItems.Count - 1))
                        {
                            BaseItem affectedItem = this._displayItems[itemIndex + 1];
                            PropertyBehaviour behav = PropertyBehaviour.MOVEABLESIZEABLE;
                            if (affectedItem.CanSet(behav.ToString()))
                            {
                                this._displayItems.Remove(item);
                                this._displayItems.Insert(itemIndex + 1, item);
                                fZChanged = true;
                            }
                        }

                        break;
                    // The item is removed and reinserted just after the last remaining item that
                    // cannot set MOVEABLE, or at index 0 if all can. Example: for A, B, C with A
                    // moved, B unable and C able, the loop stops at 1, giving B, A, C.
                    case PanelItemType.SendBack:
                        this._displayItems.Remove(item);

                        zDestIndex = this._displayItems.Count;
                        for (zDestIndex = this._displayItems.Count; zDestIndex > 0; zDestIndex--)
                        {
                            BaseItem targetItem = this._displayItems[zDestIndex - 1];
                            PropertyBehaviour iBehaviour = PropertyBehaviour.MOVEABLE;
                            if (!targetItem.CanSet(iBehaviour.ToString()))
                            {
                                break;
                            }
                        }

                        this._displayItems.Insert(zDestIndex, item);
                        fZChanged = true;

                        break;
                    // Swaps with the previous item only if that item can set MOVEABLE; an item at
                    // index 0 stays put. Example: for A, B, C with B moved and A able, the result
                    // is B, A, C.
                    case PanelItemType.SendBackward:
                        if (itemIndex > 0)
                        {
                            BaseItem affectedItem = this._displayItems[itemIndex - 1];
                            PropertyBehaviour behav = PropertyBehaviour.MOVEABLE;
                            if (affectedItem.CanSet(behav.ToString()))
                            {
                                this._displayItems.Remove(item);
                                this._displayItems.Insert(itemIndex - 1, item);
                                fZChanged = true;
                            }
                        }

                        break;
                    default:
                        break;
                }
            }

            return fZChanged;
        }

        /// <summary>
        /// Returns all displayed item datas.
        /// </summary>
        /// <returns>List{BaseItem}.</returns>
        public List<BaseItem> GetDisplayItemsOnlyCards()
        {
            // Matches the exact type, so subclasses of CardItem are left out here and appear in
            // GetDisplayItemsNoCards instead; the new list keeps z-order, and changing it does not
            // change the document.
            List<BaseItem> items = new List<BaseItem>();

            foreach (BaseItem itemData in this._displayItems)
            {
                if (itemData.GetType() == typeof(CardItem))
                {
                    items.Add(itemData);
                }
            }

            return items;
        }

        /// <summary>
        /// Returns all displayed item datas.
        /// </summary>
        /// <returns>List{BaseItem}.</returns>
        public List<BaseItem> GetDisplayItemsNoCards()
        {
            // The complement of GetDisplayItemsOnlyCards: between them, the two return every item
            // once, in list order.
            List<BaseItem> items = new List<BaseItem>();

            foreach (BaseItem itemData in this._displayItems)
            {
                if (itemData.GetType() != typeof(CardItem))
                {
                    items.Add(itemData);
                }
            }

            return items;
        }

        /// <summary>
        /// Returns all displayed item datas.
        /// </summary>
        /// <returns>List{BaseItem}.</returns>
        public List<BaseItem> GetDisplayItems()
        {
            // Returns the document's own list, not a copy, so adding, removing or reordering
            // through it changes the document directly and bypasses the placement rules in
            // AddDisplayItem.
            return this._displayItems;
        }

        /// <summary>
        /// Removes the item data.
        /// </summary>
        /// <param name="itemData">The item data.</param>
        public void RemoveDisplayItem(BaseItem itemData)
        {
            // Only the first occurrence is removed, and an item not in the list is ignored; this
            // method does not update the CardReference.
            if (this._displayItems.Contains(itemData))
            {
                this._displayItems.Remove(itemData);
            }
        }

        /// <summary>
        /// Adds the display item.
        /// </summary>
        /// <param name="newItem">The new item.</param>
        public void AddDisplayItem(BaseItem newItem)
        {
            // Placement depends on behaviour. An item that can set DISABLELBBSELECT goes right
            // after the leading run of items that also can. Otherwise, an item that can set
            // MOVEABLE goes at the end, and any other item goes right after the last item that
            // cannot set MOVEABLE, or at 0 if none. Failures are logged and swallowed, so a caller
            // cannot tell whether the item was added.
            try
            {
                // Items already in the list are not added again
                bool isFirst = !this._displayItems.Contains(newItem);

                if (isFirst && newItem.CanSet(PropertyBehaviour.DISABLELBBSELECT.ToString()))
                {
                    // Check if item should be placed in front
                    int i = 0;
                    // Example: for a list A, B where A can set DISABLELBBSELECT and B cannot, i
                    // stops at 1 and the new item lands between them.
                    for (; i < this._displayItems.Count; i++)
                    {
                        BaseItem targetItem = this._displayItems[i];
                        if (!targetItem.CanSet(PropertyBehaviour.DISABLELBBSELECT.ToString()))
                        {
                            break;
                        }
                    }

                    // Insert 
                    this._displayItems.Insert(i, newItem);
                }
                else if (isFirst && newItem.CanSet(PropertyBehaviour.MOVEABLE.ToString()))
                {
                    // Add new if item is selectable
                    this._displayItems.Add(newItem);
                }
                else if (isFirst)
                {
                    // Item is not selectable put it at the back
                    int i = this._displayItems.Count;
                    // Example: for A, B, C where only A cannot set MOVEABLE, the loop stops at i =
                    // 1 and the item goes between A and B.
                    for (; i > 0; i--)
                    {
                        if (!this._displayItems[i - 1].CanSet(PropertyBehaviour.MOVEABLE.ToString()))
                        {
                            break;
                        }
                    }

                    this._displayItems.Insert(i, newItem);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to add return component: " + newItem.GetType(), ex);
            }
        }
    }
}
