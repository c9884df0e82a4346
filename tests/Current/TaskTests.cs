/*
 * Drives the plan module's task list the way the program does. The constructor creates an empty
 * tree file in a fresh temp folder, builds the root work item over a main form and opens the tree
 * by firing the same open event the program uses. Dispose tears that down in reverse before
 * removing the folder. Tests add the task panel as a smart part hosted in a shown form and act
 * through its presenter, context menu and filter dialog. They then check both the tasks stored in
 * the data service and the rows in the panel's list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.UI.PlanModule;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Current
{
    public class TaskTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so repeated or parallel runs never share a tree file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly MainForm _form = new MainForm();
        private readonly Form _host = new Form { ClientSize = new Size(800, 400) };
        private readonly WorkItem _root;

        /// <summary>A new tree opened through the start, as the program opens one.</summary>
        public TaskTests()
        {
            Directory.CreateDirectory(_folder);
            string file = Path.Combine(_folder, "Smith.ftm");
            // Create must succeed on the new path; the tree only becomes the open one when the
            // open event below is handled.
            Assert.True(DbProviderFactory.Default.CreateStorageProvider(file).Create());
            _root = Program.CreateRootWorkItem(_form);
            // The data service the tests use is read from the root after this event has opened the
            // file.
            _root.EventTopics["OpenFtmFile"].Fire(this, new EventArgs<Tuple<string, bool>>(Tuple.Create(file, false)), _root);
        }

        public void Dispose()
        {
            _host.Dispose();
            // The tree is closed through the root's command before the form is disposed and before
            // the folder holding its file is deleted.
            _root.Commands["CloseFtmDatabase"].Execute();
            _root.Terminate();
            _form.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Looked up in the root's services on each use rather than kept in a field.
        /// </summary>
        private IDataService Data => _root.Services.Get<IDataService>();

        /// <summary>The task panel as a smart part of the root, shown, and its list.</summary>
        private ListView ShowPanel(out PlanProjectTasksPanel panel)
        {
            panel = _root.SmartParts.AddNew<PlanProjectTasksPanel>();
            panel.Dock = DockStyle.Fill;
            _host.Controls.Add(panel);
            _host.Show();
            // Lets pending window messages run so the shown panel has built its controls before
            // the list is looked up.
            Application.DoEvents();
            // Single fails the test unless exactly one control of that name exists anywhere under
            // the panel.
            return (ListView)panel.Controls.Find("lstTasks", true).Single();
        }

        /// <summary>
        /// Column 1 holds the task text; column 3, checked below, holds the categories joined with
        /// a comma and a space.
        /// </summary>
        private static string[] Texts(ListView list) => list.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text).ToArray();

        [Fact]
        public void ATaskAddedWithCategoriesIsStoredListedCompletedFilteredOutByCategoryAndDeleted()
        {
            ListView list = ShowPanel(out PlanProjectTasksPanel panel);
            PlanProjectTasksPanelPresenter presenter = panel.Presenter;

            presenter.CreateTask(new TaskData { Text = "Find the baptism", Priority = 0 }, new List<string> { "Church", "Records" });
            presenter.CreateTask(new TaskData { Text = "Visit the archive" }, new List<string> { "Travel" });

            ITask baptism = Data.Tasks.GetAll().Single(task => task.Text == "Find the baptism");
            Assert.Equal(new[] { "Church", "Records" }, baptism.Categories.ToArray());
            // The list's order depends on the saved sort column, so the texts are sorted before
            // they are compared.
            Assert.Equal(new[] { "Find the baptism", "Visit the archive" }, Texts(list).OrderBy(text => text).ToArray());
            Assert.Equal("Church, Records", list.Items.Cast<ListViewItem>().Single(item => item.SubItems[1].Text == "Find the baptism").SubItems[3].Text);

            // Completed through the list's menu, on the selected task.
            list.Items.Cast<ListViewItem>().Single(item => item.SubItems[1].Text == "Find the baptism").Selected = true;
            // The menu item acts on the selected row, so the row is selected first; afterwards
            // both the stored task and the row's check box show it complete.
            list.ContextMenuStrip.Items["menuMarkComplete"].PerformClick();
            Assert.True(Data.Tasks.Get(baptism.ID).IsComplete);
            Assert.True(list.Items.Cast<ListViewItem>().Single(item => item.SubItems[1].Text == "Find the baptism").Checked);

            // Filtered by category: the dialog's choice is kept in the tree and the other task leaves the list.
            using (var dialog = new TaskFilterDialog())
            {
                dialog.Categories = presenter.GetTaskCategories();
                dialog.FilteredCategories = presenter.GetFilterList();
                dialog.Show();
                // Replaced as a user's pick would be, and this choice is what the presenter then
                // saves.
                dialog.FilteredCategories = new List<string> { "Travel" };
                presenter.SaveFilterList(dialog.FilteredCategories);
            }

            panel.RefreshTasks();
            // With one category the stored setting is just that name, and only the task carrying
            // it stays listed.
            Assert.Equal("Travel", ((DataManager)Data).NextDB.DbSettingsManager.TasksFilteredCategoriesList);
            Assert.Equal(new[] { "Visit the archive" }, Texts(list));

            // Null clears the filter, so both tasks are listed again.
            presenter.SaveFilterList(null);
            panel.RefreshTasks();
            Assert.Equal(2, list.Items.Count);

            // Deleted: what the delete button does once the user says yes.
            presenter.RemoveTasks(new List<ITask> { baptism }, baptism.Owner ?? Data);
            Assert.Null(Data.Tasks.Get(baptism.ID));
            Assert.Equal(new[] { "Visit the archive" }, Texts(list));
        }

        [Fact]
        public void TheSorterOrdersByDueDateWithAndWithoutDates()
        {
            Data.Tasks.Create(new TaskData { Text = "Find the baptism", DueDate = new DateTime(2030, 5, 1) });
            Data.Tasks.Create(new TaskData { Text = "Ask aunt Mary", Priority = 2 });
            Data.Tasks.Create(new TaskData { Text = "Order the census", DueDate = new DateTime(2029, 1, 1) });
            Data.Tasks.Create(new TaskData { Text = "Visit the archive", Priority = 0 });
            // The setting is process-wide, so its value is kept here and put back in finally for
            // other tests.
            int savedColumn = FTM.UI.PlanModule.Properties.Settings.Default.TaskSortColumn;
            try
            {
                // The list sorts by the saved sort column.
                FTM.UI.PlanModule.Properties.Settings.Default.TaskSortColumn = PlanProjectTasksPanel.ColumnDueDate;
                ListView list = ShowPanel(out PlanProjectTasksPanel panel);
                // Ascending by due date: the dated tasks come first, earliest first, and the two
                // without a date follow.
                Assert.Equal(new[] { "Order the census", "Find the baptism", "Visit the archive", "Ask aunt Mary" }, Texts(list));

                var sorter = new MasterTaskListViewColumnSorter { SortColumn = PlanProjectTasksPanel.ColumnDueDate, Order = SortOrder.Descending };
                List<ListViewItem> items = list.Items.Cast<ListViewItem>().ToList();
                items.Sort((x, y) => sorter.Compare(x, y));
                // Descending, the dated tasks are reversed and come after the dateless ones, while
                // the dateless pair keeps the same relative order it had in the ascending list.
                Assert.Equal(new[] { "Visit the archive", "Ask aunt Mary", "Find the baptism", "Order the census" }, items.Select(item => item.SubItems[1].Text));
            }
            finally
            {
                FTM.UI.PlanModule.Properties.Settings.Default.TaskSortColumn = savedColumn;
            }
        }
    }
}
