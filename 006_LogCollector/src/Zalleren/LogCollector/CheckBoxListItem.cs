namespace Zalleren.LogCollector;

/// <summary>
/// A single item in the file list, holding the displayed text and the path of the file.
/// </summary>
public class CheckBoxListItem
{
    private string text;
    private string fileName;

    /// <summary>
    /// Gets or sets the text displayed in the <see cref="T:System.Windows.Forms.ListBox" /> for the current list item.
    /// </summary>
    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    /// <summary>
    /// Gets or sets the file being collected
    /// </summary>
    public string FileName
    {
        get { return fileName; }
        set { fileName = value; }
    }

    /// <summary>
    /// ListBox shows this value, so the item displays its short text while FileName keeps the full
    /// path; null text shows as an empty row.
    /// </summary>
    public override string ToString()
    {
        return text;
    }
}
