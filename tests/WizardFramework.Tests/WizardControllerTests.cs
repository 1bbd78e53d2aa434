using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalleren.Net2.WizardFramework;

namespace WizardFramework.Tests
{
    public class WizardControllerTests : IDisposable
    {
        public void Dispose() { _dialog.Dispose(); }

        private sealed class Page : DesignablePanelWithNavigation
        {
            public bool Valid = true;
            public int Activations;
            public override bool PanelValidate() { return Valid; }
            public override void SetActive() { Activations++; }
        }

        private readonly DesignableWizardDialog _dialog = new DesignableWizardDialog
        {
            NavigatePreviousControl = new Button(),
            NavigateNextControl = new Button(),
            NavigateFinishControl = new Button(),
            UIRootControl = new Panel()
        };

        private readonly WizardController _controller = new WizardController { WizardClosingMessage = "" };

        private Control Shown { get { return _dialog.UIRoot.Controls.Count == 1 ? _dialog.UIRoot.Controls[0] : null; } }

        private void Next() { _controller.Wizard_NavigateNext(_dialog.NavigateNext, EventArgs.Empty); }
        private void Previous() { _controller.Wizard_NavigatePrevious(_dialog.NavigatePrevious, EventArgs.Empty); }

        private Page[] Start(params Page[] pages)
        {
            _controller.SetDialog(_dialog);
            foreach (var page in pages)
                _controller.AddPanel(page);
            _controller.StartWizard();
            return pages;
        }

        private static DesignablePanel Linear(bool prev, bool next, bool finish)
        {
            return new DesignablePanel { NavigatePrevious = prev, NavigateNext = next, NavigateFinish = finish };
        }

        [Fact]
        public void NextAndPrevious_WalkThePanelsInOrderAndSetTheButtons()
        {
            var first = Linear(false, true, false);
            var second = Linear(true, false, true);
            _controller.SetDialog(_dialog);
            _controller.AddPanel(first);
            _controller.AddPanel(second);

            _controller.StartWizard();
            Assert.Same(first, Shown);
            Assert.True(_dialog.Display);
            Assert.False(_dialog.NavigatePrevious.Enabled);
            Assert.True(_dialog.NavigateNext.Enabled);

            Next();
            Assert.Same(second, Shown);
            Assert.True(_dialog.NavigatePrevious.Enabled);
            Assert.False(_dialog.NavigateNext.Enabled);
            Assert.True(_dialog.NavigateFinish.Enabled);

            Previous();
            Assert.Same(first, Shown);
            Previous();
            Assert.Same(first, Shown);
        }

        [Fact]
        public void Next_OnAPanelThatFailsValidation_StaysOnIt()
        {
            var pages = Start(new Page { PanelName = "a", NextTargetName = "b" }, new Page { PanelName = "b" });
            pages[0].Valid = false;

            Next();

            Assert.Same(pages[0], Shown);
            Assert.Equal(1, pages[0].Activations);
        }

        [Fact]
        public void NamedNavigation_FollowsTheTargetNamesNotTheListOrder()
        {
            var pages = Start(
                new Page { PanelName = "welcome", NextTargetName = "finish" },
                new Page { PanelName = "skipped", NextTargetName = "finish" },
                new Page { PanelName = "finish", PreviousTargetName = "welcome", NextTargetName = "nowhere" });

            Next();
            Assert.Same(pages[2], Shown);
            Previous();
            Assert.Same(pages[0], Shown);
        }

        [Fact]
        public void Next_PastTheLastPanel_FinishesAndHidesTheDialog()
        {
            Start(new Page { PanelName = "only", NextTargetName = "unknown" });

            Next();

            Assert.True(_controller.Complete);
            Assert.False(_dialog.Display);
            Assert.Null(Shown);
            Assert.Throws<Exception>(() => _controller.StartWizard());
        }

        [Fact]
        public void Next_OnTheLastPanel_AnsweredNo_StaysThereAndNavigationGoesOn()
        {
            _controller.WizardClosingMessage = "Leave the wizard?";
            var pages = Start(new Page { PanelName = "a", NextTargetName = "b" }, new Page { PanelName = "b", PreviousTargetName = "a", NextTargetName = "end" });
            Next();
            // The closing question is a modal message box: the timer answers it No.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    if (form != _dialog)
                        form.DialogResult = DialogResult.No;
            };
            timer.Start();
            Next();
            timer.Dispose();

            Assert.False(_controller.Complete);
            Assert.Same(pages[1], Shown);
            Previous();
            Assert.Same(pages[0], Shown);
        }

        [Fact]
        public void SetDialogAndAddPanel_RefuseWhatTheWizardCannotDrive()
        {
            Assert.Throws<Exception>(() => _controller.SetDialog(new DesignableWizardDialog { NavigatePreviousControl = new Button() }));
            Assert.Throws<Exception>(() => _controller.SetDialog(new Form()));
            Assert.Throws<Exception>(() => _controller.AddPanel(new Panel()));

            _controller.AddPanel(new Page { PanelName = "same" });
            Assert.Throws<Exception>(() => _controller.AddPanel(new Page { PanelName = "same" }));
            Assert.Single(_controller.Panels);
        }
    }
}
