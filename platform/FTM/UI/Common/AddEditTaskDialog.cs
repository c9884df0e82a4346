/*
 * Builds a modal task editor in code that talks to its caller only through properties. Task and
 * CategoryList fill the controls, and TaskData and GetSelectedCategoriesFunc read them back. Every
 * category change to the tree goes through ApplyCategoryEdit, which either runs it now or queues
 * it in order. The tree's tag manager is looked up again on each use. When it is missing, the list
 * starts empty and the category buttons stay disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Controls.CategoryViewsWPF;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Adds or edits a task of the open tree: its text, priority, due date, completion and
    /// categories. The caller saves the task from TaskData and GetSelectedCategoriesFunc; the
    /// categories added to or deleted from the tree here are done at once, or, with
    /// UseAlternateFlowForEditCategoryDialog, held in CategoryApplyActions for the caller to run.
    /// </summary>
    public class AddEditTaskDialog : Form
    {
        private readonly WorkItem _workItem;
        /// <summary>
        /// Each entry pairs the kind of edit with a closure that performs it on the tag manager
        /// captured at click time.
        /// </summary>
        private readonly List<Tuple<TypesAndDTO.ActionTypes, Action>> _categoryApplyActions = new List<Tuple<TypesAndDTO.ActionTypes, Action>>();
        private TextBox txtText;
        private ComboBox cboPriority;
        private DateTimePicker dtpDueDate;
        private CheckBox chkComplete;
        private CheckedListBox lstCategories;
        private TextBox txtNewCategory;
        private Button btnAddCategory;
        private Button btnDeleteCategory;
        private Button btnOK;

        public AddEditTaskDialog(WorkItem workItem)
        {
            _workItem = workItem;
            InitializeComponent();
            // The three priorities fill indexes 0 to 2, and a new task starts at 1, the middle
            // one. The Task setter and TaskData use that same index as the priority value.
            cboPriority.Items.AddRange(new object[] { GlobalStrings.TaskPriorityHeader1, GlobalStrings.TaskPriorityHeader2, GlobalStrings.TaskPriorityHeader3 });
            cboPriority.SelectedIndex = 1;
            // When no tag manager can be found, the category list starts empty.
            foreach (var tag in Tags?.GetUniqueNameSortedTagsForTable((int)NextDbUtil.TableID.TASK) ?? Enumerable.Empty<Data.DB.IDbTag>())
            {
                lstCategories.Items.Add(tag.Name);
            }

            // Reads the ticks when called, not when the dialog was built, so the caller gets the
            // state at closing.
            GetSelectedCategoriesFunc = () => lstCategories.CheckedItems.Cast<string>().ToList();
            // Sets the starting enabled state: OK stays disabled until some text is entered.
            UpdateButtons(this, EventArgs.Empty);
        }

        public string DialogTitle
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>The task to edit: the dialog starts from its values.</summary>
        public ITask Task
        {
            set
            {
                // The stored text is RTF; only its plain text is edited here.
                txtText.Text = RtfUtils.RtfToText(value.Text, false);
                // Out-of-range priorities are clamped into the list: 5 shows as index 2 and -1 as
                // index 0.
                cboPriority.SelectedIndex = Math.Max(0, Math.Min(2, value.Priority));
                dtpDueDate.Checked = value.DueDate.HasValue;
                // A task with no due date leaves the picker unchecked, with today only as a
                // starting value, so TaskData gives null again.
                dtpDueDate.Value = value.DueDate ?? DateTime.Today;
                chkComplete.Checked = value.IsComplete;
            }
        }

        /// <summary>The task as entered.</summary>
        public TaskData TaskData => new TaskData
        {
            Text = txtText.Text.Trim(),
            Priority = cboPriority.SelectedIndex,
            DueDate = dtpDueDate.Checked ? dtpDueDate.Value.Date : (DateTime?)null,
            Complete = chkComplete.Checked
        };

        /// <summary>The categories the task has; they are ticked in the list.</summary>
        public IList<string> CategoryList
        {
            set
            {
                // A null list ticks nothing. A name not in the list is added to the list only, not
                // to the tree, and ticked. Because the list is sorted, Add returns the index where
                // the name landed.
                foreach (string category in value ?? new List<string>())
                {
                    int index = lstCategories.Items.IndexOf(category);
                    lstCategories.SetItemChecked(index < 0 ? lstCategories.Items.Add(category) : index, true);
                }
            }
        }

        /// <summary>Held-back category edits, in the order made (only with UseAlternateFlowForEditCategoryDialog).</summary>
        public IList<Tuple<TypesAndDTO.ActionTypes, Action>> CategoryApplyActions => _categoryApplyActions;

        /// <summary>Gives the ticked categories.</summary>
        public Func<IList<string>> GetSelectedCategoriesFunc { get; }

        /// <summary>Whether category edits are held in CategoryApplyActions instead of being done at once.</summary>
        public bool UseAlternateFlowForEditCategoryDialog { get; set; }

        /// <summary>
        /// Null when there is no WorkItem or IDataService, or when the data service is not a
        /// DataManager. UpdateButtons relies on this to disable the category buttons.
        /// </summary>
        private Data.NextDB.Managers.IDbTagManager Tags => (_workItem?.Services.Get<IDataService>() as DataManager)?.NextDB.DbTagManager;

        private void ApplyCategoryEdit(TypesAndDTO.ActionTypes type, Action action)
        {
            // Queued actions take effect only if the caller runs them, but the list box has
            // already changed either way.
            if (UseAlternateFlowForEditCategoryDialog)
            {
                _categoryApplyActions.Add(Tuple.Create(type, action));
            }
            else
            {
                action();
            }
        }

        private void btnAddCategory_Click(object sender, EventArgs e)
        {
            string name = txtNewCategory.Text.Trim();
            // Matching is exact and case-sensitive, so an existing name is just ticked, while
            // "work" beside "Work" is added as a new category.
            int index = lstCategories.Items.IndexOf(name);
            if (index < 0)
            {
                // The manager and the name are held in locals so that a queued action uses the
                // values of this click, not those current when it runs.
                var tags = Tags;
                index = lstCategories.Items.Add(name);
                ApplyCategoryEdit(TypesAndDTO.ActionTypes.AddCategory, () => tags.AddTag((int)NextDbUtil.TableID.TASK, name));
            }

            lstCategories.SetItemChecked(index, true);
            txtNewCategory.Clear();
        }

        private void btnDeleteCategory_Click(object sender, EventArgs e)
        {
            var name = (string)lstCategories.SelectedItem;
            if (DialogResult.Yes == MessageBox.Show(this, $"Delete the category \"{name}\" from every task of the tree?", btnDeleteCategory.Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                var tags = Tags;
                // The name leaves the list at once, even when the tree's deletion is only queued.
                lstCategories.Items.Remove(name);
                ApplyCategoryEdit(TypesAndDTO.ActionTypes.DeleteCategory, () => tags.DeleteTag((int)NextDbUtil.TableID.TASK, name));
            }
        }

        private void UpdateButtons(object sender, EventArgs e)
        {
            // OK needs non-blank text, which TaskData trims. Both category buttons need a tag
            // manager, and Delete also needs a selected entry.
            btnOK.Enabled = txtText.Text.Trim().Length > 0;
            btnAddCategory.Enabled = txtNewCategory.Text.Trim().Length > 0 && Tags != null;
            btnDeleteCategory.Enabled = lstCategories.SelectedItem != null && Tags != null;
        }

        /// <summary>
        /// lstCategories is Sorted, which the index handling in CategoryList and
        /// btnAddCategory_Click depends on. The wired events keep the buttons' state current as the
        /// user types and selects.
        /// </summary>
        private void InitializeComponent()
        {
            Label Caption(string text, int x, int y) => new Label { Text = text, Location = new Point(x, y), AutoSize = true };

            txtText = new TextBox { Location = new Point(12, 30), Size = new Size(396, 60), Multiline = true, ScrollBars = ScrollBars.Vertical };
            cboPriority = new ComboBox { Location = new Point(90, 101), Size = new Size(130, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            dtpDueDate = new DateTimePicker { Location = new Point(90, 130), Size = new Size(130, 20), Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
            chkComplete = new CheckBox { Text = "Completed", Location = new Point(250, 102), AutoSize = true };
            lstCategories = new CheckedListBox { Location = new Point(12, 182), Size = new Size(270, 94), CheckOnClick = true, Sorted = true };
            btnDeleteCategory = new Button { Text = "Delete Category", Location = new Point(290, 182), Size = new Size(118, 23) };
            txtNewCategory = new TextBox { Location = new Point(100, 288), Size = new Size(182, 20) };
            btnAddCategory = new Button { Text = "Add Category", Location = new Point(290, 286), Size = new Size(118, 23) };
            btnOK = new Button { Text = "OK", Location = new Point(252, 326), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "Cancel", Location = new Point(333, 326), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };

            txtText.TextChanged += UpdateButtons;
            txtNewCategory.TextChanged += UpdateButtons;
            lstCategories.SelectedIndexChanged += UpdateButtons;
            btnAddCategory.Click += btnAddCategory_Click;
            btnDeleteCategory.Click += btnDeleteCategory_Click;

            Controls.AddRange(new Control[]
            {
                Caption("What to do:", 9, 12), txtText, Caption("Priority:", 9, 104), cboPriority, Caption("Due date:", 9, 133), dtpDueDate, chkComplete,
                Caption("Categories (tick the ones the task belongs to):", 9, 164), lstCategories, btnDeleteCategory, Caption("New category:", 9, 291), txtNewCategory, btnAddCategory, btnOK, btnCancel
            });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(420, 361);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
