/*
 * Drives the host's command verbs through Host.Run on a sample database and checks the lines each
 * verb prints for describe, validate, edit, ask, register and unregister. Tests that open a dialog
 * first queue a handler with Gui.OnForm, which reads the controls and then clicks OK or Cancel.
 * Only after that do they call Host.Run, so the handler acts on the dialog that run shows, and the
 * returned lines reflect the button pressed.
 */
using System.Linq;
using System.Windows.Forms;
using JTXDesktopSteps.EditorForms;
using Xunit;

namespace JTXDesktopSteps.Tests
{
    public class HostTests
    {
        [Fact]
        public void DescribeLaunchArcMapGivesEachArgumentItsLine()
        {
            string[] lines = Host.Run(Host.Sample(), "describe", "LaunchArcMap");

            Assert.Equal(16, lines.Length);
            Assert.Equal("/guid: GUID of extended properties as {GUID}", lines[0]);
            Assert.Contains("/switchDataWS: Allow switchbacks while in new map", lines);
        }

        [Fact]
        public void ValidateRefusesNoWaitWithUseExistingAndUnknownNames()
        {
            string db = Host.Sample();
            // /nowait is refused alongside /useexisting but accepted alongside /mxd:Parcels, and
            // an unrecognised switch such as /foo fails on its own.
            Assert.Equal("False", Host.Run(db, "validate", "LaunchArcMap", "/nowait", "/useexisting").Single());
            Assert.Equal("True", Host.Run(db, "validate", "LaunchArcMap", "/nowait", "/mxd:Parcels").Single());
            Assert.Equal("False", Host.Run(db, "validate", "LaunchArcMap", "/foo").Single());
        }

        /// <summary>
        /// Holds each editor switch once, in the order the edit verb writes them back, because the
        /// final assertion compares the whole array in order.
        /// </summary>
        static readonly string[] AllEditorArgs =
        {
            "/aoifactor:1.5", "/changeversiononly", "/mxdfolder:/data/shared", "/mxd:Parcels",
            "/guid:{11111111-2222-3333-4444-555555555555}", "/taworkflow:Edit Parcels", "/storetahistory"
        };

        [Fact]
        public void EditLaunchArcMapShowsPresentArgumentsAndOkGivesThemBack()
        {
            object[] shown = null;
            Gui.OnForm<LaunchArcMapArgEditor>(form =>
            {
                // /changeversiononly is expected to show as Fast Repoint in cboRepoint, and the
                // /guid value lands in txtRunCommand, so switches map onto controls rather than
                // one text box each.
                shown = new object[]
                {
                    Gui.Find<TextBox>(form, "txtZoomFactor").Text, Gui.Find<ComboBox>(form, "cboRepoint").SelectedItem,
                    Gui.Find<TextBox>(form, "txtSharedLocation").Text, Gui.Find<ComboBox>(form, "cboAlternativeMXD").Text,
                    Gui.Find<TextBox>(form, "txtRunCommand").Text
                };
                Gui.Click(form, "cmdOK");
            });
            string[] lines = Host.Run(Host.Sample(), new[] { "edit", "LaunchArcMap" }.Concat(AllEditorArgs).ToArray());

            Assert.Equal(new object[] { "1.5", "Fast Repoint", "/data/shared", "Parcels", "{11111111-2222-3333-4444-555555555555}" }, shown);
            Assert.Equal(AllEditorArgs, lines);
        }

        [Fact]
        public void EditLaunchArcMapOkWithoutArgumentsGivesNoneAndCancelGivesBackTheInput()
        {
            string db = Host.Sample();
            object repoint = null;
            Gui.OnForm<LaunchArcMapArgEditor>(form =>
            {
                repoint = Gui.Find<ComboBox>(form, "cboRepoint").SelectedItem;
                Gui.Click(form, "cmdOK");
            });
            Assert.Empty(Host.Run(db, "edit", "LaunchArcMap"));
            // With no repoint switch the combo starts on Full Repoint, and OK on an untouched form
            // prints no switches at all.
            Assert.Equal("Full Repoint", repoint);

            Gui.OnForm<LaunchArcMapArgEditor>(form =>
            {
                repoint = Gui.Find<ComboBox>(form, "cboRepoint").SelectedItem;
                Gui.Click(form, "cmdCancel");
            });
            // Cancel hands back the input switches unchanged and in order, although /norepoint had
            // been loaded into the form as No Repoint.
            Assert.Equal(new[] { "/norepoint", "/nowait" }, Host.Run(db, "edit", "LaunchArcMap", "/norepoint", "/nowait"));
            Assert.Equal("No Repoint", repoint);
        }

        [Fact]
        public void AskGivesThePickedResponseAndTheNote()
        {
            string title = null;
            Gui.OnForm<AskQuestionDDForm>(form =>
            {
                title = form.Text;
                Gui.Find<ComboBox>(form, "cboOptions").SelectedIndex = 1;
                Gui.Find<TextBox>(form, "txtNote").Text = "looked at it";
                Gui.Click(form, "cmdOK");
            });
            // In the pipe-separated question, the first field is the prompt and the second becomes
            // the window title. The options are label=value pairs, so SelectedIndex 1 picks No,
            // whose value is 2.
            string[] lines = Host.Run(Host.Sample(), "ask", "Proceed?|Confirm|x|note", "Yes=1|No=2|Later=3");

            Assert.Equal("Confirm", title);
            Assert.Equal(new[] { "response: 2", "text: No", "note: looked at it" }, lines);
        }

        [Fact]
        public void AskIgnoresOkWithNothingToPick()
        {
            bool stayedOpen = false;
            // With an empty options string nothing can be picked, so OK must leave the form
            // visible. The handler then closes the form itself, and that yields response -1.
            Gui.OnForm<AskQuestionDDForm>(form =>
            {
                Gui.Click(form, "cmdOK");
                stayedOpen = form.Visible;
                form.Close();
            });
            string[] lines = Host.Run(Host.Sample(), "ask", "Proceed?|Confirm", "");

            Assert.True(stayedOpen);
            Assert.Equal("response: -1", lines[0]);
        }

        [Fact]
        public void RegisterAddsTheStepsAndUnregisterRemovesThem()
        {
            string db = Host.Sample();
            Host.Run(db, "unregister");
            string[] registered = Host.Run(db, "register");
            // Unregistering first gives a known empty start. The register output must then hold
            // exactly 4 lines, one of them naming LaunchArcMap with its id.
            Assert.Contains("registered JTXDesktopSteps.LaunchArcMap {F938CA92-4DB1-421A-BD8E-3E39FBEFDB64}", registered);
            Assert.Equal(4, registered.Length);

            // Unregister prints the same lines in the same order with removed in place of
            // registered, and a second unregister has nothing left to remove.
            Assert.Equal(registered.Select(l => l.Replace("registered ", "removed ")), Host.Run(db, "unregister"));
            Assert.Empty(Host.Run(db, "unregister"));
        }
    }
}
