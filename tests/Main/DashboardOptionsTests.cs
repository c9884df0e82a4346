/*
 * Checks that the dashboard options dialog shows the module's saved dashboard settings and, when
 * OK is pressed, writes the user's changes back to them. The test seeds five settings with known
 * values, edits the dialog's controls found by name, and restores the original values in finally,
 * because the settings object is shared by the whole process.
 */
using System.Windows.Forms;
using FTM.UI.PlanModule;
using Xunit;
using ModuleSettings = FTM.UI.PlanModule.Properties.Settings;

namespace FTM.Tests.Main
{
    public class DashboardOptionsTests
    {
        [Fact]
        public void DashboardOptionsDialogSavesTheOptionsItShowsIntoTheModuleSettings()
        {
            ModuleSettings settings = ModuleSettings.Default;
            // The five values are saved first so the finally block can put them back even when an
            // assertion fails.
            var saved = new object[] { settings.DashboardOptionFlags, settings.DashboardTreeCount, settings.DashboardFeedsCount, settings.DashboardUpdateInterval, settings.DashboardEnableUpdate };
            try
            {
                settings.DashboardOptionFlags = (int) (DashboardOptions.ShowTrees | DashboardOptions.ExpandTrees | DashboardOptions.ShowFeeds);
                settings.DashboardTreeCount = 3;
                settings.DashboardFeedsCount = 4;
                settings.DashboardUpdateInterval = 60;
                settings.DashboardEnableUpdate = false;

                using (var dlg = new DashboardOptionsDialog())
                {
                    // Controls are read after Show, so whatever the dialog fills in when it is
                    // created or loaded is already in place.
                    dlg.Show();
                    // ExpandTrees was in the seeded flags and ShowSubs was not, so these checks
                    // show the dialog read the flags.
                    Assert.True(Find<CheckBox>(dlg, "checkBoxExpandTrees").Checked);
                    Assert.False(Find<CheckBox>(dlg, "checkBoxShowSubs").Checked);

                    // The user shows subscriptions expanded, hides the feeds, asks for 7 trees,
                    // turns on the automatic refresh and types an interval out of range, which the
                    // counter replaces by its default, 120.
                    Find<CheckBox>(dlg, "checkBoxShowSubs").Checked = true;
                    Find<CheckBox>(dlg, "checkBoxExpandSubs").Checked = true;
                    Find<CheckBox>(dlg, "checkBoxShowFeeds").Checked = false;
                    Find<NumericUpDown>(dlg, "treesCounter").Value = 7;
                    Find<CheckBox>(dlg, "checkBoxAutoUpdate").Checked = true;
                    Find<NumericUpDown>(dlg, "updateCounter").Text = "999";
                    Find<Button>(dlg, "buttonOk").PerformClick();
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                }

                // ShowFeeds was cleared and both subscription flags added, while the two tree
                // flags carry over from the seed.
                Assert.Equal(DashboardOptions.ShowSubs | DashboardOptions.ExpandSubs | DashboardOptions.ShowTrees | DashboardOptions.ExpandTrees, (DashboardOptions) settings.DashboardOptionFlags);
                Assert.Equal(7, settings.DashboardTreeCount);
                // The feeds count was not touched in the dialog, so it keeps the seeded 4.
                Assert.Equal(4, settings.DashboardFeedsCount);
                Assert.Equal(120, settings.DashboardUpdateInterval);
                Assert.True(settings.DashboardEnableUpdate);
            }
            finally
            {
                settings.DashboardOptionFlags = (int) saved[0];
                settings.DashboardTreeCount = (int) saved[1];
                settings.DashboardFeedsCount = (int) saved[2];
                settings.DashboardUpdateInterval = (int) saved[3];
                settings.DashboardEnableUpdate = (bool) saved[4];
            }
        }

        /// <summary>
        /// Searches all nested controls for the name and takes the first match; with no match the
        /// empty array makes the index throw IndexOutOfRangeException.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T) form.Controls.Find(name, true)[0];
        }
    }
}
