/*
 * Checks the tooltip text built from string ids and shortcuts, and the recursive loading of
 * control texts from numeric tags; all text is resolved through Lang.LoadString.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Xunit;
using Zalleren.Net2.Language;

namespace Zalleren.ApplicationShared.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void TooltipHeaderCarriesTheShortcutsAndANonNumericIdLeavesItsPartEmpty()
        {
            var shortcuts = new ShortcutsCollection { eShortcut.CtrlB, eShortcut.CtrlI };

            // The first argument is not numeric and yields an empty body, while the numeric second
            // id supplies the header.
            var info = Language.GetTooltipInfo("NC_ManageReaders", 35, shortcuts);

            // Shortcut names are joined by a tab inside parentheses after the header text.
            Assert.Equal(Lang.LoadString(35) + " (CtrlB\tCtrlI)", info.HeaderText);
            Assert.Equal(string.Empty, info.BodyText);
        }

        [Fact]
        public void TooltipWithoutShortcutsHasNoParentheses()
        {
            // With a null header id and no shortcuts, the header stays empty and gets no empty
            // parentheses.
            var info = Language.GetTooltipInfo(36, null, new ShortcutsCollection());

            Assert.Equal(string.Empty, info.HeaderText);
            Assert.Equal(Lang.LoadString(36), info.BodyText);
        }

        [Fact]
        public void LoadStringsFromTagSetsNumericTagsThroughTheWholeTree()
        {
            var panel = new Panel { Tag = "not a number", Text = "panel" };
            var inner = new Panel();
            var tagged = new Label { Tag = "35", Text = "old" };
            var untagged = new Label { Text = "kept" };
            panel.Controls.Add(inner);
            inner.Controls.Add(tagged);
            inner.Controls.Add(untagged);

            // Walks the nested controls. Only the label whose tag parses as a number is rewritten;
            // the panel with a non-numeric tag and the untagged label keep their text.
            Language.LoadStringsFromTag(panel);

            Assert.Equal("panel", panel.Text);
            Assert.Equal(Lang.LoadString(35), tagged.Text);
            Assert.Equal("kept", untagged.Text);
        }
    }
}
