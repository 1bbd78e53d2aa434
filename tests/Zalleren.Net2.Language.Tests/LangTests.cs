/*
 * Checks the static Lang class: choosing a language or a culture, falling back to English, looking
 * texts up by numeric id, key or enum, filling their placeholders, and copying texts onto a
 * WinForms control tree from each control's Tag. Tests that change the culture leave it changed,
 * so a test whose output depends on the culture sets it first.
 */
using System.Globalization;
using System.Windows.Forms;
using Xunit;

namespace Zalleren.Net2.Language.Tests
{
    // One class: Lang's culture is process-wide, so these tests must not run in parallel.
    public class LangTests
    {
        [Fact]
        public void SetLanguageSelectsTheLanguagesCulture()
        {
            Lang.SetLanguage(Net2Languages.LangFrench);
            Assert.Equal("fr-FR", Lang.GetCulture().Name);
            Assert.Equal(Net2Languages.LangFrench, Lang.GetLanguage());

            // The mapping works both ways: setting a culture name makes GetLanguage report the
            // matching language.
            Lang.SetCulture("de-DE");
            Assert.Equal(Net2Languages.LangGerman, Lang.GetLanguage());
        }

        [Fact]
        public void AnIdThatIsNoLanguageGivesEnglish()
        {
            // 1 has no member in Net2Languages, and the lookup falls back to the en-GB culture
            // instead of failing.
            Assert.Equal("en-GB", Lang.GetCultureInfoFromLanguage((Net2Languages)1).Name);
        }

        [Fact]
        public void LanguageZeroIsEnglishAndRoundTrips()
        {
            // The Local Web API reads a missing NET2LanguageID as 0 and refuses ids with no member.
            Assert.Equal("LangEnglish", System.Enum.GetName(typeof(Net2Languages), 0));
            Lang.SetLanguage((Net2Languages)0);
            Assert.Equal("en-GB", Lang.GetCulture().Name);
            Assert.Equal(Net2Languages.LangEnglish, Lang.GetLanguage());
        }

        [Fact]
        public void TextInTheTableIsLoadedAndFilledIn()
        {
            // LoadString returns a table entry with its placeholder unfilled. Only LoadStringParam
            // substitutes arguments, so 1018 with "a.zip", 2 and 3 gives "Check a.zip: 2/3".
            Assert.Equal("ARM/DISARM PARTITION: {0}", Lang.LoadString(1128));
            Assert.Equal("Button", Lang.LoadString(ID_NAME.eTimedOpeningRelay2Name));
            Assert.Equal("Check a.zip: 2/3", Lang.LoadStringParam(1018, "a.zip", 2, 3));
        }

        [Fact]
        public void LoadStringParamFillsPlaceholdersInTheSelectedCulture()
        {
            Lang.SetCulture("de-DE");
            // Under de-DE 1.5 is written with a comma. Switching back to en-GB gives a dot and
            // leaves en-GB set for later tests.
            Assert.Equal("3 of 1,5", Lang.LoadStringParam("{0} of {1}", 3, 1.5));
            Lang.SetCulture("en-GB");
            Assert.Equal("3 of 1.5", Lang.LoadStringParam("{0} of {1}", 3, 1.5));
        }

        [Fact]
        public void LoadStringParamWithoutArgsLeavesTheFormatForTheCaller()
        {
            Assert.Equal("Nano {0} found", Lang.LoadStringParam("Nano {0} found"));
        }

        [Fact]
        public void AnIdOrKeyWithoutTextComesBackAsText()
        {
            Assert.Equal("378", Lang.LoadString(378));
            Assert.Equal("Site", Lang.LoadString("Site"));
            Assert.Equal("GenericAudit_Add", Lang.LoadString(ClientMessages.GenericAudit_Add));
            // When an id has no text, its name or number comes back and the arguments are dropped:
            // neither "1234" nor "1" appears.
            Assert.Equal("IDS_SN_ACU", Lang.LoadStringParam(StringId.IDS_SN_ACU, "1234"));
            Assert.Equal("7417", Lang.LoadStringParam(7417, "1"));
        }

        [Fact]
        public void LoadStringsSetsTextFromTagsDownTheTree()
        {
            var parent = new Panel { Tag = "754", Text = "design" };
            var tagged = new Label { Tag = "Password", Text = "design" };
            var untagged = new Label { Tag = "", Text = "design" };
            parent.Controls.Add(tagged);
            parent.Controls.Add(untagged);

            // LoadStrings descends into child controls and sets each Text from its Tag. A control
            // with an empty Tag keeps its designer text.
            Lang.LoadStrings(parent);

            Assert.Equal("754", parent.Text);
            Assert.Equal("Password", tagged.Text);
            Assert.Equal("design", untagged.Text);
        }
    }
}
