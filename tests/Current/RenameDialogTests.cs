/*
 * Shows the rename dialog over a temporary project folder and checks which names it accepts. A
 * blank name and a name that clashes with an existing project file are refused, and an accepted
 * name gets its full path built under the folder. PressOk types a name and clicks OK while a timer
 * dismisses any message box and reports its caption.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.PlanModule;
using Xunit;

namespace FTM.Tests.Current
{
    public class RenameDialogTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public RenameDialogTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheRenameDialogRefusesAnEmptyNameAndAnExistingFile()
        {
            // An empty file with the project extension is enough for the name to count as taken.
            File.WriteAllText(Path.Combine(_folder, "Smith." + Settings.Default.ProjectExtension), string.Empty);
            using (var dlg = new RenameDialog { ProjectPath = _folder })
            {
                dlg.Show();

                Assert.Equal(GlobalStrings.PlanRenameDB, PressOk(dlg, "   "));
                // A refused name leaves DialogResult at None, so the dialog stays open for the
                // next try.
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Assert.Equal(GlobalStrings.PlanRenameDB, PressOk(dlg, "Smith"));
                Assert.Equal(DialogResult.None, dlg.DialogResult);

                Assert.Null(PressOk(dlg, " Jones "));
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // The accepted name is trimmed before it is joined with the folder and the
                // extension.
                Assert.Equal(Path.Combine(_folder, "Jones." + Settings.Default.ProjectExtension), dlg.FullProjectName);
            }
        }

        // Types the name and presses OK; a timer closes the message box that refuses it and this
        // returns its caption (null when none was shown).
        private static string PressOk(RenameDialog dlg, string name)
        {
            dlg.ProjectName = name;
            string caption = null;
            // The timer starts before the click because the refusal box is modal and the click
            // does not return until the box closes; Tick runs inside that box's message loop.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Any visible form other than the dialog is taken to be the message box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != dlg && f.Visible);
                    if (box != null)
                    {
                        caption = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                dlg.AcceptButton.PerformClick();
            }

            return caption;
        }
    }
}
