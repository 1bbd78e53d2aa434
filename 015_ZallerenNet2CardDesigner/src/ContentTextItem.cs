/*
 * Makes a text item whose shown text comes from a live data field instead of being typed. Setting
 * the live field, the format or the label id through SetProperty calls UpdateTextField. That
 * method either shows the field's live text, applies formatted live data as a list of property
 * assignments, or falls back to the label text. Notifications are switched off during that update,
 * and the _handlingFormattedData flag stops it from running again while it is in progress.
 * LiveFormat stores a format id but shows and accepts format names, converting both ways through
 * MainHandler.LiveData.
 */
using log4net;
using Zalleren.Net2.OemClientLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

#nullable disable
namespace Zalleren.Net2.CardDesigner;

internal partial class ContentTextItem : TextItem
{
  private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  private const string FIELD_1_NAME = "Field1_100";
  private const string FIELD_2_NAME = "Field2_100";
  private const string FIELD_3_NAME = "Field3_50";
  private const string FIELD_4_NAME = "Field4_50";
  private const string FIELD_5_NAME = "Field5_50";
  private const string FIELD_6_NAME = "Field6_50";
  private const string FIELD_7_NAME = "Field7_50";
  private const string FIELD_8_NAME = "Field8_50";
  private const string FIELD_9_NAME = "Field9_50";
  private const string FIELD_10_NAME = "Field10_50";
  private const string FIELD_11_NAME = "Field11_50";
  private const string FIELD_12_NAME = "Field12_50";
  private const string FIELD_14_NAME = "Field14_50";
  protected string _liveField;
  protected string _liveFormat;
  protected bool _handlingFormattedData;
  protected string _labelText;

  [Browsable(false)]
  public override string Text
  {
    get => this._text;
  }

  [TypeConverter(typeof (CustomLiveFieldConverter))]
  [Category("Content")]
  public string LiveFormat
  {
    // An empty stored id returns empty without asking LiveData to convert it.
    get => !this._liveFormat.Equals(string.Empty) ? MainHandler.LiveData.FormatIDToName(this._liveFormat) : string.Empty;
    set
    {
      // The name is turned into an id and sent through SetProperty, so the lock and CanSet checks
      // apply and the text is refreshed.
      string formatId = MainHandler.LiveData.FormatNameToId(value);
      this.SetProperty(PropertyType.TextFormat, formatId);
    }
  }

  protected override void InitialiseCanSetList()
  {
    base.InitialiseCanSetList();
    // Adds the ReadOnly and Ignore behaviours on top of whatever the base list allows.
    this._canSetList.Add(PropertyBehaviour.ReadOnly.ToString());
    this._canSetList.Add(PropertyBehaviour.Ignore.ToString());
  }

  public ContentTextItem()
  {
    this._liveField = string.Empty;
    this._labelText = string.Empty;
    this._handlingFormattedData = false;
    this._liveFormat = string.Empty;
  }

  public override void GotoLongestField()
  {
    // Builds the font from the item's own font settings, so the longest field is judged with the
    // font the item draws in.
    Font font = new Font(this._fontName, this._fontSize, this._fontStyle);
    MainHandler.LiveData.GotoLongestField(this._liveField, this._liveFormat, font);
  }

  public override string GetProperty(PropertyType type)
  {
    string property = base.GetProperty(type);
    // The base value wins, and the live field and format are reported only when the base returns
    // empty for that type.
    if (property.Equals(string.Empty))
    {
      switch (type)
      {
        case PropertyType.ContentSourceLiveField:
          property = this._liveField;
          break;
        case PropertyType.TextFormat:
          property = this._liveFormat;
          break;
      }
    }
    return property;
  }

  public override bool SetProperty(PropertyType type, string value)
  {
    // A locked item refuses every change except to Locked itself, yet returns true as if the
    // change was handled.
    if (this._locked && type != PropertyType.Locked || !this.CanSet(type.ToString()))
      return true;
    bool handled = true;
    switch (type)
    {
      case PropertyType.TextFormat:
        this.HandleSetProperty<string>(value, ref this._liveFormat, type);
        this.UpdateTextField();
        break;
      case PropertyType.ContentSourceLiveField:
        this.HandleSetProperty<string>(value, ref this._liveField, type);
        this.UpdateTextField();
        break;
      case PropertyType.FieldLabelID:
        int result;
        // A label id that is not a number is ignored, but the call still counts as handled.
        if (int.TryParse(value, out result))
        {
          this.HandleSetProperty<int>(result, ref this._labelId, type);
          // Clears the cached label so that GetLabelText looks it up again for the new id.
          this._labelText = string.Empty;
          this.UpdateTextField();
        }
        break;
      default:
        handled = false;
        break;
    }
    if (!handled)
      handled = base.SetProperty(type, value);
    return handled;
  }

  public override string GetLabelText()
  {
    DataAccess dataAccess = new DataAccess();
    // The label text is cached: it is worked out only while the cache is empty and a live field is
    // set.
    if (this._labelText.Equals(string.Empty) && !this._liveField.Equals(string.Empty))
    {
      if (this.UserDefinedList(this._liveField))
      {
        // For example "Field:User3_50" becomes "field:user3_50", then "3_50"; the underscore is at
        // index 1, so "3" parses as field id 3.
        string s = this._liveField.ToLower().Replace("field:user", string.Empty);
        int underscoreIndex = s.IndexOf('_');
        // The underscore must have at least one character before it, or the label stays empty.
        if (underscoreIndex > 0)
        {
          s = s.Substring(0, underscoreIndex);
          int fieldId;
          if (int.TryParse(s, out fieldId))
          {
            this._labelText = dataAccess.GetUserFieldName(fieldId);
            if (this._labelText.Equals(string.Empty))
              this._labelText = base.GetLabelText();
          }
        }
      }
      else
        this._labelText = base.GetLabelText();
    }
    return this._labelText;
  }

  private void UpdateTextField()
  {
    // Stops the nested SetProperty calls made below from starting the update again.
    if (this._handlingFormattedData)
      return;
    this._enableNotification = false;
    this._handlingFormattedData = true;
    string liveText;
    // Without active live data, or with no live field, the item shows its label text instead.
    if (MainHandler.LiveData != null && MainHandler.LiveData.LiveDataActive && !this._liveField.Equals(string.Empty))
    {
      liveText = MainHandler.LiveData.GetLiveText(this._liveField, this._liveFormat);
      // A set format means the live text is a packed list of assignments, not plain text.
      if (!this._liveFormat.Equals(string.Empty))
        this.ProcessFormattedLiveData(liveText);
      else
        this.SetProperty(PropertyType.Text, liveText);
    }
    else
      this.SetProperty(PropertyType.Text, this.GetLabelText());
    this._handlingFormattedData = false;
    this._enableNotification = true;
  }

  private void ProcessFormattedLiveData(string value)
  {
    int separatorIndex = 0;
    string propertyName;
    string propertyValue = propertyName = string.Empty;
    bool handled = false;
    try
    {
      // The entries are split on the pilcrow character and each one is read as "Name=Value".
      // Entries with no '=', with '=' first, or with a name that is not a PropertyType are
      // skipped.
      foreach (string str in value.Split(new char[1]{ '\u00B6' }))
      {
        separatorIndex = str.IndexOf('=');
        if (separatorIndex > 0)
        {
          propertyName = str.Substring(0, separatorIndex);
          propertyValue = str.Substring(separatorIndex + 1);
          if (System.Enum.IsDefined(typeof (PropertyType), propertyName))
          {
            PropertyType type = (PropertyType) System.Enum.Parse(typeof (PropertyType), propertyName);
            switch (type)
            {
              // These properties are never taken from live data, so the live data cannot change
              // the item's source, format, label or lock.
              case PropertyType.TextFormat:
              case PropertyType.ContentSourceLiveField:
              case PropertyType.FieldLabelID:
              case PropertyType.Locked:
                continue;
              case PropertyType.Text:
                // Text is written straight into _text through HandleSetProperty rather than
                // through SetProperty.
                this.HandleSetProperty<string>(propertyValue, ref this._text, PropertyType.Text);
                handled = true;
                continue;
            }
            this.SetProperty(type, propertyValue);
            handled = true;
          }
        }
      }
    }
    catch (Exception ex)
    {
      ContentTextItem._logger.Error(string.Format("UpdateTextField: Problem splitting LiveData - {0}", value), ex);
    }
    finally
    {
      // If no entry was applied, whether the data was empty, held nothing valid or threw an error,
      // the error message is shown as the text.
      if (!handled)
        this.SetProperty(PropertyType.Text, "ERROR: No Value Found For Format");
    }
  }

  /// <summary>
  /// Works out the shown text again from the current live data.
  /// </summary>
  public override void LiveDataChanged() => this.UpdateTextField();
}
