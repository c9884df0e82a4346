/*
 * A WinForms panel lists a project's tasks in an owner-drawn details list with checkboxes, backed
 * by an injected presenter that supplies the tasks, the read-only state and the category filters,
 * and that carries out every create, update, delete and print. Each refresh runs the presenter's
 * tasks through the category filter and then the completed-task filter, and builds one row per
 * task whose Tag is a Tuple of the task and its owner; every handler reads that tuple back rather
 * than the row text. The sort column, the visible columns, their widths and the show-completed
 * choice are restored from and written back to the application settings. RefreshTasks and Wait may
 * be called from any thread: they do nothing until the handle exists and marshal to the UI thread
 * with BeginInvoke. While the list is being rebuilt, the _bRefreshingList flag keeps checkbox
 * events from being treated as user edits.
 */
using FTM.Shared;
using FTM.UI.Common;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.ObjectBuilder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using FTM.Shared.Controls;
using FTM.Shared.Controls.CategoryViewsWPF;
using System.Data;
using System.Text;
using MyFamily.Shared.Data;
using ProgramSettingsInfoChanged = FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.UI.PlanModule
{
	/// <summary>
	/// The panel cannot work without a presenter: nearly every handler dereferences _presenter
	/// without a null check, so the Presenter property must be set before any user interaction or
	/// preference change.
	/// </summary>
	[SmartPart]
	[ToolboxItem(false)]
	public class PlanProjectTasksPanel : UserControl, IPlanProjectTasksPanel
	{
		/// <summary>
		/// Column indexes follow the order in which InitializeComponent adds the column headers;
		/// the sort switch in lstTasks_ColumnClick and the subitem order in GetTaskListViewItem
		/// rely on this order.
		/// </summary>
		internal const int ColumnCheckbox = 0;
		internal const int ColumnDescription = 1;
		internal const int ColumnLinkedTo = 2;
		internal const int ColumnCategory = 3;
		internal const int ColumnDueDate = 4;
		internal const int ColumnSysDate = 5;

		/// <summary>
		/// A column is shown at these widths and hidden by setting its width to 0, so column
		/// indexes never shift when a column is hidden.
		/// </summary>
		private const int ColumnLinkedToWidth = 175;
		private const int ColumnCategoryWidth = 125;
		private const int ColumnDueDateWidth = 80;
		private const int ColumnSysDateWidth = 80;

		/// <summary>
		/// The sorter is detached while a refresh adds rows and reattached afterwards, so the list
		/// is sorted once rather than on every insert.
		/// </summary>
		private MasterTaskListViewColumnSorter _lvwColumnSorter;
		/// <summary>
		/// The last mouse-click point inside lstTasks, which lets lstTasks_ItemChecked tell a click
		/// in the checkbox column apart from other check changes.
		/// </summary>
		private Point _clickLocation;
		/// <summary>
		/// True while rows are being rebuilt or a task is being created; lstTasks_ItemChecked
		/// ignores check changes, and lstTasks_ItemCheck does not revert them, while it is set.
		/// </summary>
		private bool _bRefreshingList;
		/// <summary>
		/// When false, completed tasks are left out of the list, and the delete-all-completed
		/// actions stay disabled.
		/// </summary>
		private bool _showComplete = true;
		private PlanProjectTasksPanelPresenter _presenter;

		private delegate void RefreshTasksDelegate();
		private delegate void WaitDelegate(bool wait);

		/// <summary>
		/// Each value is an index into lstTasks.Groups and must match the order in which the
		/// constructor adds the groups.
		/// </summary>
		private enum TaskGroupType
		{
			NotComplete = 0,
			Complete = 1,
			HighPriority = 2,
			MedPriority = 3,
			LowPriority = 4,
			General = 5,
			Person = 6,
			Place = 7,
		}

		/// <summary>
		/// The order of steps matters here: designer setup comes first, then the icons, then the
		/// settings-driven sort and column state, then the groups. LoadColumnWidths runs last, so a
		/// saved width list overrides the default widths set just above.
		/// </summary>
		public PlanProjectTasksPanel()
		{
			InitializeComponent();

			// The priority icons are appended in high, medium, low order, and rows use
			// task.Priority as their image index.
			imageList.Images.Add(GlobalResources.priority_high);
			imageList.Images.Add(GlobalResources.priority_medium);
			imageList.Images.Add(GlobalResources.priority_low);

			var renderer = new ToolStripProfessionalRenderer(new BottomViewProfessionalColorTable());
			renderer.RoundedEdges = false;
			toolStrip.Renderer = renderer;

			tsbAdd.Image = GlobalResources.task_new;
			tsbEdit.Image = GlobalResources.EditFactPencilIcon;
			tsbDelete.Image = GlobalResources.tb_delete;
			tsbDeleteAllComplete.Image = GlobalResources.task_delete_completed;
			tsbGroup.Image = GlobalResources.task_view_headers;
			tsbView.Image = GlobalResources.Filter;
			tsbShowColumns.Image = GlobalResources.ShowColumns;
			tsbPrint.Image = GlobalResources.print_sm;

			_lvwColumnSorter = new MasterTaskListViewColumnSorter();
			// Set up the saved sort column, ascending
			_lvwColumnSorter.SortColumn = Properties.Settings.Default.TaskSortColumn;
			// Only the sort column is restored from settings; the order always starts out
			// ascending.
			_lvwColumnSorter.Order = SortOrder.Ascending;

			// Load column setttings
			showPersonPlace.Checked = Properties.Settings.Default.TaskShowColLinked;
			showCategory.Checked = Properties.Settings.Default.TaskShowColCategory;
			showDueDate.Checked = Properties.Settings.Default.TaskShowColDueDate;
			showSysDate.Checked = Properties.Settings.Default.TaskShowColSysDate;

			_showComplete = Properties.Settings.Default.TaskShowCompleted;
			tsbShowAll.Checked = _showComplete;
			tsbShowUncomplete.Checked = !_showComplete;

			// Load column widths
			colLinkedTo.Width = Properties.Settings.Default.TaskShowColLinked ? ColumnLinkedToWidth : 0;
			colCategory.Width = Properties.Settings.Default.TaskShowColCategory ? ColumnCategoryWidth : 0;
			colDueDate.Width = Properties.Settings.Default.TaskShowColDueDate ? ColumnDueDateWidth : 0;
			colSysDate.Width = Properties.Settings.Default.TaskShowColSysDate ? ColumnSysDateWidth : 0;

			// Create list groups ( locals strings for not complete, complete : globals strings for high, medium, low)
			// and place in order in the group list, to associate them with proper index 
			// that eventually be associated to the task item.tag.task.isComplete and task.priority
			lstTasks.Groups.Clear();
			// Groups are added in the exact order of TaskGroupType, because GetTaskListViewItem
			// picks a group by casting that enum to an index.
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskCompleteHeader1));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskCompleteHeader2));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskPriorityHeader1));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskPriorityHeader2));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskPriorityHeader3));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskLinkedHeader1));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskLinkedHeader2));
			lstTasks.Groups.Add(new ListViewGroup(GlobalStrings.TaskLinkedHeader3));
            
			SetDisplayColors();
			LoadColumnWidths();
		}

		/// <summary>
		/// The Appearance bit is tested with a mask, so any flag combination that contains it
		/// repaints the colours. The toolbar's enabled state is re-read from the presenter on every
		/// call, whatever flags are passed.
		/// </summary>
		void IPlanProjectTasksPanel.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
		{
			if ((info & ProgramSettingsInfoChanged.SettingsChanged.Appearance) == ProgramSettingsInfoChanged.SettingsChanged.Appearance)
			{
				SetDisplayColors();
			}

			if (_presenter.IsReadOnly())
			{
				toolStrip.Enabled = false;
			}
			else
			{
				toolStrip.Enabled = true;
			}
		}

		/// <summary>
		/// Copies theme colours from the shared settings onto the caption panel, the empty-list
		/// hint and the border labels; it runs at construction and again when appearance
		/// preferences change.
		/// </summary>
		private void SetDisplayColors()
		{
			// Panel
			panelTasks.BackColor = Shared.Settings.Default.ControlLightColor;
			panelTasks.BorderColor = Shared.Settings.Default.GrayTextColor;
			panelTasks.CaptionForeColor = Shared.Settings.Default.ControlTextColor;
			panelTasks.CaptionGradientBegin = Shared.Settings.Default.ControlDarkColor;
			panelTasks.CaptionGradientEnd = Shared.Settings.Default.ControlDarkDarkColor;
			panelWhatToDo.BackColor = Shared.Settings.Default.ControlLightColor;
			lblAddTaskTitle.ForeColor = Shared.Settings.Default.ControlTextSoft;
			lblAddTask.ForeColor = Shared.Settings.Default.ControlTextSoft;
			labelBorderLeft.BackColor = Shared.Settings.Default.GrayTextColor;
			labelBorderRight.BackColor = Shared.Settings.Default.GrayTextColor;
			labelBorderBottom.BackColor = Shared.Settings.Default.GrayTextColor;
		}

		/// <summary>
		/// CreateNew asks the ObjectBuilder container to build a fresh presenter and inject it
		/// here. The setter links the presenter back to this view and enables the toolbar only when
		/// the data is not read-only; a null value would throw.
		/// </summary>
		[CreateNew]
		public PlanProjectTasksPanelPresenter Presenter
		{
			get => _presenter;
			set
			{
				_presenter = value;
				_presenter.View = this;
				if (_presenter.IsReadOnly())
				{
					toolStrip.Enabled = false;
				}
				else
				{
					toolStrip.Enabled = true;
				}
			}
		}

		#region Public methods

		/// <summary>
		/// The first load happens here because RefreshTasks returns early until the window handle
		/// exists.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (Presenter != null)
			{
				Presenter.ForcedRefresh(false);
			}
		}

		/// <summary>
		/// The argument is inverted: Wait(true) disables the list and the task controls and raises
		/// the wait control; Wait(false) restores them. Calls from other threads are queued with
		/// BeginInvoke and return before they take effect.
		/// </summary>
		void IPlanProjectTasksPanel.Wait(bool wait)
		{
			if (!IsHandleCreated || IsDisposed)
			{
				return;
			}

			if (InvokeRequired)
			{
				this.BeginInvoke(new WaitDelegate(ToggleControlStates), !wait);
			}
			else
			{
				ToggleControlStates(!wait);
			}
		}

		/// <summary>
		/// If the task is not in the current (filtered) list, FindTaskInList returns null and
		/// SelectItem does nothing, so only focus changes.
		/// </summary>
		public void SelectTask(ITask task)
		{
			this.Focus();
			var item = FindTaskInList(task);
			SelectItem(item);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// When disabling, ctlWait is brought in front of the list, given the list's back colour
		/// and painted at once with Update, so it shows before any blocking work starts on the UI
		/// thread.
		/// </summary>
		private void ToggleControlStates(bool enabled)
		{
			if (!enabled)
			{
				ctlWait.BringToFront();
			}
			else
			{
				ctlWait.SendToBack();
			}

			lstTasks.Enabled = enabled;
			EnableTaskControls(enabled);

			if (!enabled)
			{
				ctlWait.BackColor = lstTasks.BackColor;
				ctlWait.Update();
			}
		}

		/// <summary>
		/// Safe to call before the handle exists or after disposal; it then does nothing. From a
		/// worker thread the rebuild is queued with BeginInvoke, so the list is not yet updated
		/// when this call returns.
		/// </summary>
		public void RefreshTasks()
		{
			if (!IsHandleCreated || IsDisposed)
			{
				return;
			}

			if (InvokeRequired)
			{
				this.BeginInvoke(new RefreshTasksDelegate(this.InnerRefreshTaskList));
			}
			else
			{
				InnerRefreshTaskList();
			}
		}

		/// <summary>
		/// Rebuilds the whole list: filter by category, drop completed tasks when _showComplete is
		/// false, add all rows at once, select the first row, update the caption, then reattach the
		/// sorter. Any exception leaves an empty list and clears the refresh flag, so the checkbox
		/// handlers are not left muted.
		/// </summary>
		private void InnerRefreshTaskList()
		{
			try
			{
				if (_presenter.IsReadOnly())
				{
					toolStrip.Enabled = false;
				}
				else
				{
					toolStrip.Enabled = true;
				}

				//Turn off column resort for a moment
				_bRefreshingList = true;
				lstTasks.BeginUpdate();
				lstTasks.Items.Clear();
				// Apply any category filters
				var filtered = ApplyCategoryFilter(_presenter.Tasks);

                if (filtered != null)
				{
					lstTasks.ListViewItemSorter = null; //kind of slow if left on and not needed

					var itemList = new List<ListViewItem>();
					foreach (ITask task in filtered)
					{
						// Equivalent to showing a task when completed tasks are shown or the task
						// is not complete.
						if ((_showComplete) || (!_showComplete && !task.IsComplete))
						{
							// The owner stored in the row's tuple comes from the task itself
							// through IOwned and is null for a general task.
							itemList.Add(GetTaskListViewItem(task, (task as IOwned).Owner));
						}
					}					
					lstTasks.Items.AddRange(itemList.ToArray());

					if (lstTasks.Items.Count > 0)
					{
						SelectItem(lstTasks.Items[0]);
					}

					// Update the caption
					SetCaptionLabel();
					lstTasks.ListViewItemSorter = this._lvwColumnSorter;
				}

				// Runs even when the filter returned null, so the toolbar always reflects the
				// current, possibly empty, list.
				EnableTaskControls(true);
				lstTasks.EndUpdate();
				_bRefreshingList = false;
			}
			catch
			{
				lstTasks.Items.Clear();
				lstTasks.EndUpdate();
				_bRefreshingList = false;
			}
		}

		/// <summary>
		/// Adds one row through the same builder that the full refresh uses.
		/// </summary>
		private void AddTaskItem(ITask task, object owner)
		{
			ListViewItem newItem = GetTaskListViewItem(task, owner);
			lstTasks.Items.Add(newItem);
		}

		/// <summary>
		/// Builds one row. Categories are joined with the separator string, for example "Census"
		/// and "Military" become "Census" + separator + "Military". The linked-to text is the
		/// person's or place's name, or the general label when the owner is anything else,
		/// including null. The subitem order must match the Column* constants.
		/// </summary>
		private ListViewItem GetTaskListViewItem(ITask task, object owner)
		{
			// Get a string of comma separated categories
			string categories = string.Empty;
			foreach (string category in task.Categories)
			{
				if (!string.IsNullOrEmpty(categories))
				{
					categories += GlobalStrings.TaskCategorySeparator;
				}
				categories += category;
			}

			string linkedtoName = string.Empty;
			if (owner is IPerson)
			{
				linkedtoName = (owner as IPerson).Name.ToString();
			}
			else if (owner is IPlace)
			{
				linkedtoName = (owner as IPlace).Name.ToString();
			}
			else
			{
				linkedtoName = GlobalStrings.TaskGeneral;
			}

			string[] items = new string[]
			{
				string.Empty, // This is the column for the check box
				RtfUtils.RtfToText(task.Text, true),
				linkedtoName,
				categories, 
				task.DueDate.HasValue ? task.DueDate.Value.ToShortDateString() : string.Empty, 
				task.CreateDate.ToShortDateString()
			};

			// Indexes to our list groups
			TaskGroupType groupIndex = TaskGroupType.Complete;

			// Priority 0 goes to the high group and 2 to the low group; any other value, such as 1
			// or 7, falls into the medium group, while the image index still uses the raw Priority
			// value.
			switch (task.Priority)
			{
				case 0:
					groupIndex = TaskGroupType.HighPriority;
					break;
				case 2:
					groupIndex = TaskGroupType.LowPriority;
					break;
				default:
					groupIndex = TaskGroupType.MedPriority;
					break;
			}

			// Checked mirrors IsComplete, and the Tag tuple (task, owner) is what every other
			// handler reads back.
			ListViewItem item = new ListViewItem(items, task.Priority, lstTasks.Groups[(int)groupIndex])
			{
				Checked = task.IsComplete,
				ToolTipText = task.IsComplete ? GlobalStrings.TaskStatusComplete : GlobalStrings.TaskStatusNotComplete,
				Tag = new Tuple<ITask, object>(task, owner)
			};
			return item;
		}

		/// <summary>
		/// The caption shows the number of rows after both filters, for example 12, formatted into
		/// the filtered or the plain caption. Both set-filter menu items are checked exactly when
		/// the presenter has a non-empty filter list.
		/// </summary>
		private void SetCaptionLabel()
		{
			string captionText;

			// Are category filters being applied
			if (_presenter.GetFilterList() != null && _presenter.GetFilterList().Count > 0)
			{
				captionText = GlobalStrings.FilteredTasksCaptionLabel;
				setFiltersToolStripMenuItem1.Checked = setFiltersToolStripMenuItem.Checked = true;
			}
			else
			{
				captionText = GlobalStrings.TasksCaptionLabel;
				setFiltersToolStripMenuItem1.Checked = setFiltersToolStripMenuItem.Checked = false;
			}

			panelTasks.CaptionText = string.Format(captionText, lstTasks.Items.Count);
		}

		/// <summary>
		/// True when the columns already fill or overflow the visible width; resizes then stretch
		/// the description column to take up the slack.
		/// </summary>
		private bool SnapColumnWidths { get; set; }

		private const int ColumnsPadding = 4;

		/// <summary>
		/// Fixes the checkbox column at 40 and gives the description column the rest. With a list
		/// width of 600, linked-to 175, category 0, due date 80, system date 0, a 17-pixel
		/// scrollbar and padding 4, the description gets 600-40-175-80-17-4 = 284, and never less
		/// than 50.
		/// </summary>
		private void AdjustColumnWidths()
		{
			int scrollWidth = SystemInformation.VerticalScrollBarWidth;
			colCheckbox.Width = 40;
			colDescription.Width = Math.Max(50, lstTasks.Width - colCheckbox.Width
				- colLinkedTo.Width - colCategory.Width
				- colDueDate.Width - colSysDate.Width - scrollWidth - ColumnsPadding); // Space between date and description
		}

		/// <summary>
		/// Guards LoadColumnWidths against re-entry while it is applying widths.
		/// </summary>
		bool inLoadColWidths;

		/// <summary>
		/// Applies the saved comma-separated widths by position, for example "40,284,175,0,80,0";
		/// extra entries beyond the column count are ignored. A malformed entry throws, is
		/// swallowed, and leaves the earlier columns already applied.
		/// </summary>
		private void LoadColumnWidths()
		{
			if (!inLoadColWidths)
			{
				inLoadColWidths = true;
				try
				{
					if (!string.IsNullOrEmpty(Properties.Settings.Default.PlanProjectTaskViewColumnWidths))
					{
						int[] widths = Properties.Settings.Default.PlanProjectTaskViewColumnWidths.Split(',').Select(i => int.Parse(i)).ToArray<int>();

						for (int i = 0; (i < widths.Length); i++)
						{
							if (i < lstTasks.Columns.Count)
							{
								lstTasks.Columns[i].Width = widths[i];
							}
						}
					}
				}
				catch
				{
					// Who cares
				}

				if (SnapColumnWidths)
				{
					AdjustColumnWidths();
				}

				inLoadColWidths = false;
			}
		}

		/// <summary>
		/// Writes every column width, hidden ones as 0, into the settings string in column order.
		/// It does nothing until the list control exists, so width changes made during construction
		/// are not saved.
		/// </summary>
		private void SaveColumnWidths()
		{
			if (lstTasks.Created)
			{
				var sbWidths = new System.Text.StringBuilder();

				for (int colIndex = 0; colIndex < lstTasks.Columns.Count; colIndex++)
				{
					if (sbWidths.Length > 0)
					{
						sbWidths.Append(",");
					}
					sbWidths.Append(lstTasks.Columns[colIndex].Width);
				}

				Properties.Settings.Default.PlanProjectTaskViewColumnWidths = sbWidths.ToString();
			}
		}

		/// <summary>
		/// A linear search that compares task IDs cast to int, so a different object instance of
		/// the same task still matches; returns null when the task is not listed.
		/// </summary>
		private ListViewItem FindTaskInList(ITask task)
		{
			foreach (ListViewItem item in lstTasks.Items)
			{
				if ((int)((item.Tag as Tuple<ITask, object>).Item1).ID == (int)task.ID)
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// Selects the row, scrolls it into view and makes it the focused item; a null item is
		/// ignored.
		/// </summary>
		private void SelectItem(ListViewItem item)
		{
			if (item != null)
			{
				item.Selected = true;
				lstTasks.EnsureVisible(item.Index);
				lstTasks.FocusedItem = item;
			}
		}

		#endregion

		#region Control event handlers

		/// <summary>
		/// Category edits made in the dialog are queued as actions and run only after it closes. On
		/// OK every action runs, then the task is created with the chosen categories. On cancel
		/// every action except UpdateEntryID runs. If any actions were queued, the presenter is
		/// forced to refresh.
		/// </summary>
		private void tsbAdd_Click(object sender, EventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}

			using (AddEditTaskDialog dlg = new AddEditTaskDialog(_presenter.WorkItem))
			{
				dlg.DialogTitle = string.Format(GlobalStrings.TaskAddDlgTitle, GlobalStrings.TaskGeneral);
				dlg.CategoryList = null;
				dlg.UseAlternateFlowForEditCategoryDialog = true;

				if (DialogResult.OK == dlg.ShowDialog())
				{
					// we keep waiting untill now to fire the database edits all at once
					foreach (var x in dlg.CategoryApplyActions?.Select(item => item.Item2) ??
						Enumerable.Empty<Action>()) x.Invoke();

					var categories = dlg.GetSelectedCategoriesFunc?.Invoke() ?? new List<string>();
					// The refresh flag is raised around CreateTask, so check events raised while
					// the new task appears are not taken as user clicks.
					_bRefreshingList = true;
					_presenter.CreateTask(dlg.TaskData, categories);
					_bRefreshingList = false;
				}
				else
				{
					foreach (var x in dlg.CategoryApplyActions?.Where(item => item.Item1 !=
						TypesAndDTO.ActionTypes.UpdateEntryID).Select(item => item.Item2) ??
						Enumerable.Empty<Action>()) x.Invoke();
				}

				if (dlg.CategoryApplyActions?.Any() == true)
				{
					Presenter?.ForcedRefresh(true);
				}
			}
		}

		/// <summary>
		/// Edits the first selected task. The dialog runs inside a PublishBehavior using block with
		/// Global publication scope that ends when the dialog closes. The title names the owning
		/// person or place, or the general label. Category actions follow the same OK/cancel rule
		/// as in tsbAdd_Click.
		/// </summary>
		private void tsbEdit_Click(object sender, EventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}

			if (lstTasks.SelectedItems.Count > 0)
			{
				var sel_tuple = lstTasks.SelectedItems[0].Tag as Tuple<ITask, object>;

				using (new Microsoft.Practices.SmartClient.Library.PublishBehavior(this,
					_presenter.WorkItem, Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global))
				{
					using (AddEditTaskDialog dlg = new AddEditTaskDialog(_presenter.WorkItem))
					{
						string ownerName = GlobalStrings.TaskGeneral;
						if (sel_tuple.Item2 is IPerson)
						{
							ownerName = (sel_tuple.Item2 as IPerson).Name.ToString();
						}
						else if (sel_tuple.Item2 is IPlace)
						{
							ownerName = (sel_tuple.Item2 as IPlace).Name.ToString();
						}

						dlg.DialogTitle = string.Format(GlobalStrings.TaskEditDlgTitle, ownerName);
						dlg.Task = sel_tuple.Item1;

						// The dialog receives a copy of the task's categories, so edits in the
						// dialog do not touch task.Categories directly.
						var categoryList = new List<string>(sel_tuple.Item1.Categories);
						dlg.CategoryList = categoryList;
						dlg.UseAlternateFlowForEditCategoryDialog = true;

						if (DialogResult.OK == dlg.ShowDialog())
						{
							foreach (var x in dlg.CategoryApplyActions?.Select(item => item.Item2) ??
								Enumerable.Empty<Action>()) x.Invoke();

							var categories = dlg.GetSelectedCategoriesFunc?.Invoke() ?? new List<string>();
							_presenter.UpdateTask(sel_tuple.Item1, dlg.TaskData, categories, sel_tuple.Item2);
						}
						else
						{
							foreach (var x in dlg.CategoryApplyActions?.Where(item => item.Item1 !=
								TypesAndDTO.ActionTypes.UpdateEntryID) .
								Select(item => item.Item2) ?? Enumerable.Empty<Action>()) x.Invoke();
						}

						if (dlg.CategoryApplyActions?.Any() == true)
						{
							Presenter?.ForcedRefresh(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes every selected row after a Yes confirmation, grouping the tasks by owner so that
		/// RemoveTasks is called once per owner. Afterwards it reselects the row at the old index,
		/// or the first row if the list got shorter: with the old index 3 and 3 rows left, row 0 is
		/// selected.
		/// </summary>
		private void tsbDelete_Click(object sender, EventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}

			if (lstTasks.SelectedItems.Count > 0)
			{
				if (DialogResult.Yes == MessageBox.Show(GlobalStrings.DeleteTasksConfirmation,
					GlobalStrings.DeleteTaskTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					// The selection index is read before deletion, because removing tasks changes
					// the list.
					int selIndex = lstTasks.SelectedIndices[0];
					Dictionary<object, IList<ITask>> selTrash = new Dictionary<object, IList<ITask>>();

					foreach (ListViewItem selItem in lstTasks.SelectedItems)
					{
						var tag = selItem.Tag as Tuple<ITask, object>;
						// A general task has no owner, and null cannot key the dictionary: the tree's data service stands for it.
						var tup = Tuple.Create(tag.Item1, tag.Item2 ?? _presenter.DataManager);

						if (!selTrash.ContainsKey(tup.Item2))
						{
							List<ITask> temp = new List<ITask>();
							temp.Add(tup.Item1);
							selTrash.Add(tup.Item2, temp);
						}
						else
						{
							selTrash[tup.Item2].Add(tup.Item1);
						}
					}

					foreach (var item in selTrash.Keys)
					{
						_presenter.RemoveTasks(selTrash[item], item);
					}

					if (selIndex > -1)
					{
						if ((lstTasks.Items.Count > 0))
						{
							if (selIndex < lstTasks.Items.Count)
							{
								SelectItem(lstTasks.Items[selIndex]);
							}
							else
							{
								SelectItem(lstTasks.Items[0]);
							}
						}
					}
				}
			}
		}



		/// <summary>
		/// Deletes the tasks whose rows are checked, which are the completed ones since the check
		/// state mirrors IsComplete. Only rows currently listed count, so completed tasks hidden by
		/// a category filter are kept. Tasks are grouped by owner as in tsbDelete_Click.
		/// </summary>
		private void tsbDeleteAllComplete_Click(object sender, EventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}

			if ((lstTasks.CheckedItems.Count > 0) &&
				(DialogResult.Yes == MessageBox.Show(GlobalStrings.DeleteTaskCompletedConfirmation,
				GlobalStrings.DeleteTaskCompletedTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
			{
				Dictionary<object, IList<ITask>> selTrash = new Dictionary<object, IList<ITask>>();

				foreach (ListViewItem selItem in lstTasks.CheckedItems)
				{
					var tag = selItem.Tag as Tuple<ITask, object>;
					// A general task has no owner, and null cannot key the dictionary: the tree's data service stands for it.
					var tup = Tuple.Create(tag.Item1, tag.Item2 ?? _presenter.DataManager);

					if (!selTrash.ContainsKey(tup.Item2))
					{
						List<ITask> temp = new List<ITask>();
						temp.Add(tup.Item1);
						selTrash.Add(tup.Item2, temp);
					}
					else
					{
						selTrash[tup.Item2].Add(tup.Item1);
					}
				}

				foreach (var item in selTrash.Keys)
				{
					_presenter.RemoveTasks(selTrash[item], item);
				}
			}
		}

		/// <summary>
		/// The context-menu item does not toggle the toolbar button itself, so it flips tsbGroup
		/// here and then runs the shared group handler.
		/// </summary>
		private void mnuGroup_Click(object sender, EventArgs e)
		{
			tsbGroup.Checked = !tsbGroup.Checked;
			tsbGroup_Click(sender, e);
		}

		/// <summary>
		/// tsbGroup uses CheckOnClick, so Checked already holds the new state by the time Click
		/// fires; groups are shown or hidden and the rows rebuilt.
		/// </summary>
		private void tsbGroup_Click(object sender, EventArgs e)
		{
			lstTasks.ShowGroups = tsbGroup.Checked;
			RefreshTasks();
		}

		/// <summary>
		/// Saves the choice to settings, keeps the two menu checks mutually exclusive and shows the
		/// chosen mode's text on the View button before rebuilding the list.
		/// </summary>
		private void tsbShowAll_Click(object sender, EventArgs e)
		{
			_showComplete = true;
			Properties.Settings.Default.TaskShowCompleted = _showComplete;
			tsbShowAll.Checked = _showComplete;
			tsbShowUncomplete.Checked = !_showComplete;
			tsbView.Text = tsbShowAll.Text;
			RefreshTasks();
		}

		/// <summary>
		/// Same steps as tsbShowAll_Click, switched to hiding completed tasks.
		/// </summary>
		private void tsbShowUncomplete_Click(object sender, EventArgs e)
		{
			_showComplete = false;
			Properties.Settings.Default.TaskShowCompleted = _showComplete;
			tsbShowAll.Checked = _showComplete;
			tsbShowUncomplete.Checked = !_showComplete;
			tsbView.Text = tsbShowUncomplete.Text;
			RefreshTasks();
		}

		/// <summary>
		/// Skipped while there is no parent form or the form is minimized, so column widths are not
		/// recomputed for a collapsed size. The snap flag from before the resize decides whether to
		/// stretch; it is then re-evaluated for the new width.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			if (ParentForm == null || ParentForm.WindowState == FormWindowState.Minimized)
			{
				return;
			}

			if (SnapColumnWidths)
			{
				AdjustColumnWidths();
			}

			UpdateSnapColumnWidth();
		}

		/// <summary>
		/// Called for every width change, including those set in code, so the saved settings always
		/// hold the current widths.
		/// </summary>
		private void lstTasks_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			UpdateSnapColumnWidth();
			SaveColumnWidths();
		}

		/// <summary>
		/// Snaps when the sum of all column widths reaches the list width minus the scrollbar and
		/// padding; for a 600-pixel list with a 17-pixel scrollbar that threshold is 579.
		/// </summary>
		private void UpdateSnapColumnWidth()
		{
			// Determine if we should snap the description column
			int sumWidths = lstTasks.Columns.Cast<ColumnHeader>()
				.Sum(i => i.Width);

			SnapColumnWidths = (sumWidths) >= (lstTasks.Width - SystemInformation.VerticalScrollBarWidth - ColumnsPadding);
		}

		/// <summary>
		/// Passes the whole (task, owner) tuple so the presenter can navigate to the owner.
		/// </summary>
		private void btnGoto_Click(object sender, EventArgs e)
		{
			if (lstTasks.SelectedItems.Count > 0)
			{
				var tup = lstTasks.SelectedItems[0].Tag as Tuple<ITask, object>;
				_presenter.GotoObject(tup);
			}
		}

		/// <summary>
		/// Only a check change whose last click fell inside this row's checkbox column is saved.
		/// The row's first subitem bounds are narrowed to the checkbox column's width and tested
		/// against _clickLocation. It then saves completion through the presenter and refreshes the
		/// tooltip.
		/// </summary>
		private void lstTasks_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}
            
			if (!_bRefreshingList && (e.Item != null))
			{
				Rectangle rect = lstTasks.Items[e.Item.Index].SubItems[0].Bounds;
				rect.Width = colCheckbox.Width;
				if (rect.Contains(_clickLocation))
				{
					var item = e.Item;
					var tup = item.Tag as Tuple<ITask, object>;
                    
					// mark as complete and save
					_presenter.UpdateTaskComplete(tup.Item1, tup.Item2, item.Checked);

					// update the display
					item.ToolTipText = item.Checked ? GlobalStrings.TaskStatusComplete : GlobalStrings.TaskStatusNotComplete;

					SelectItem(e.Item);
				}
			}
		}

		/// <summary>
		/// Button states depend on the selection count, so they are recomputed on every selection
		/// change.
		/// </summary>
		private void lstTasks_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableTaskControls(true);

			if (lstTasks.SelectedItems.Count > 0)
			{
				lstTasks.SelectedItems[0].EnsureVisible();
			}
		}

		/// <summary>
		/// Recorded for lstTasks_ItemChecked, which needs to know where the click landed.
		/// </summary>
		private void lstTasks_MouseClick(object sender, MouseEventArgs e)
		{
			_clickLocation = e.Location;
		}

		/// <summary>
		/// In read-only mode a user's check change is undone before it is applied; changes made
		/// while the list is refreshing pass through unchanged.
		/// </summary>
		private void lstTasks_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// If the user is clicking on this then we can update the task
			// otherwise, if we're refreshing the list, set it back
			if ((!_bRefreshingList) && _presenter.IsReadOnly())
			{
				// Set the check back
				e.NewValue = e.CurrentValue;
			}
		}

		/// <summary>
		/// Double-clicking a row opens the same edit dialog as the Edit button, unless read-only.
		/// </summary>
		private void lstTasks_DoubleClick(object sender, EventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}

			tsbEdit_Click(sender, e);
		}

		/// <summary>
		/// Enter goes through the double-click path, so the read-only check is still applied; the
		/// null event args are never read.
		/// </summary>
		private void lstTasks_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				lstTasks_DoubleClick(this, null);
			}
		}

		/// <summary>
		/// Delete is handled on key-up and goes through the confirming delete handler.
		/// </summary>
		private void lstTasks_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				tsbDelete_Click(this, null);
			}
		}

		/// <summary>
		/// Column 0 is drawn by hand: a checkbox reflecting task.IsComplete, then the priority icon
		/// placed one image width to the right of it. The vertical offset is 3 pixels with large
		/// fonts and 1 otherwise. Other columns fill the background and draw the text indented by
		/// ColumnsPadding, with the system-date column also narrowed by that padding.
		/// </summary>
		private void lstTasks_DrawListSubItem(object sender, DrawThemedListViewSubItemEventArgs e)
		{
			var tup = e.Item.Tag as Tuple<ITask, object>;

			if (e.ColumnIndex == 0)
			{
				if (tup.Item1.IsComplete != e.Item.Checked)
				{
					// Re-syncs the row's check state with the task whenever they differ, so the
					// painted box and the item agree.
					e.Item.Checked = tup.Item1.IsComplete;
				}

				var state = tup.Item1.IsComplete ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;

				var rectCheck = e.Bounds;
				rectCheck.X += ColumnsPadding;
				rectCheck.Y += (Shared.Settings.Default.LargeFonts ? 3 : 1);
				//fonts are different sizes causing this stuff to be off...

				CheckBoxRenderer.DrawCheckBox(e.Graphics, rectCheck.Location, state);

				// The icon is looked up by the raw Priority value, the same index
				// GetTaskListViewItem gives the row.
				var image = imageList.Images[tup.Item1.Priority];


				var rectPriorityIcon = rectCheck;
				rectPriorityIcon.X += image.Width;

				rectPriorityIcon.Y -= 1;
				rectPriorityIcon.Width = image.Width;
				rectPriorityIcon.Height = image.Height;
				lstTasks.DrawImage(e.Graphics, rectPriorityIcon, e.BackColor,
					image, e.Item.Selected);
			}
			else
			{
				Rectangle rectText = e.Bounds;
				rectText.X += ColumnsPadding;

				if (e.ColumnIndex == colSysDate.Index)
				{
					// Indent last one even more because the scrollbar is there
					rectText.Width -= ColumnsPadding;
				}

				lstTasks.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
				lstTasks.DrawText(e.Graphics, rectText, e.ForeColor, e.SubItem.Text);
			}
		}

		/// <summary>
		/// Clicking the current sort column flips its direction; clicking another column sorts it
		/// ascending, and every case of the switch sets ascending. The selected task is remembered
		/// by its tuple before sorting and found again by ID afterwards.
		/// </summary>
		private void lstTasks_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// we need to determine this situation upfront because 
			// the sorting may cause the subitems to reorder themselves 
			// while we're in the middle of the sort operation!
			lstTasks.BeginUpdate();

			// remember the selected task
			Tuple<ITask, object> sel_tuple = null;
			if (lstTasks.SelectedItems.Count > 0)
			{
				sel_tuple = lstTasks.SelectedItems[0].Tag as Tuple<ITask, object>;
			}

			// Determine if clicked column is already the column that is being sorted.
			if (e.Column == _lvwColumnSorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				if (_lvwColumnSorter.Order == SortOrder.Ascending)
				{
					_lvwColumnSorter.Order = SortOrder.Descending;
				}
				else
				{
					_lvwColumnSorter.Order = SortOrder.Ascending;
				}
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				_lvwColumnSorter.SortColumn = e.Column;

				// set the column to be sorted by
				switch (e.Column)
				{
					case ColumnLinkedTo:
						_lvwColumnSorter.Order = SortOrder.Ascending;
						break;
					case ColumnCategory:
						_lvwColumnSorter.Order = SortOrder.Ascending;
						break;
					case ColumnDueDate:
						_lvwColumnSorter.Order = SortOrder.Ascending;
						break;
					case ColumnSysDate:
						_lvwColumnSorter.Order = SortOrder.Ascending;
						break;
					default:
						_lvwColumnSorter.Order = SortOrder.Ascending;
						break;
				}
			}

			// Perform the sort with these new sort options.
			lstTasks.Sort();

			if (sel_tuple != null)
			{
				// Rows are looked up by task ID after the sort, because the selected row's
				// position may have changed.
				var sel_item = FindTaskInList(sel_tuple.Item1);
				sel_item.Selected = true;
				lstTasks.FocusedItem = sel_item;
			}
            
			lstTasks.EndUpdate();
		}

		/// <summary>
		/// Mirrors the toolbar's state onto the context menu just before it opens. Read-only data
		/// disables every editing item. Edit needs exactly one selected row, and delete or
		/// mark-complete need at least one. Delete-all-completed is enabled only in show-all mode
		/// when any of the presenter's tasks, filtered or not, is complete.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				menuAddTask.Enabled = false;
				menuDeleteAllCompleteTasks.Enabled = false;
				menuEditTask.Enabled = false;
				menuDeleteTask.Enabled = false;
				menuMarkComplete.Enabled = false;
			}
			else
			{
				menuAddTask.Enabled = true;
				menuEditTask.Enabled = (lstTasks.SelectedItems.Count == 1);
				menuDeleteTask.Enabled = (lstTasks.SelectedItems.Count > 0);
				menuMarkComplete.Enabled = (lstTasks.SelectedItems.Count > 0);

				var occurence = false;
				if (_showComplete)
				{
					foreach (var item in _presenter.Tasks)
                    
					{
						if (item.IsComplete)
						{
							occurence = true;
							break;
						}
					}
				}
                
				menuDeleteAllCompleteTasks.Enabled = occurence;
			}

			menuShowGroups.Checked = lstTasks.ShowGroups;
			menuShowAll.Checked = _showComplete;
			menuShowUncompleted.Checked = !_showComplete;
			menuFilterTaskList.Enabled = tsbView.Enabled;
			menuShowGroups.Enabled = tsbGroup.Enabled;
			printTaskListToolStripMenuItem.Enabled = tsbPrint.Enabled;
			setFiltersToolStripMenuItem1.Enabled = (_presenter.GetTaskCategories().Count > 0);
		}

		/// <summary>
		/// CheckOnClick has already toggled Checked when Click fires, so the new state is read
		/// straight from the menu item.
		/// </summary>
		private void showPersonPlace_Click(object sender, EventArgs e)
		{
			// Update the width of the column
			colLinkedTo.Width = showPersonPlace.Checked ? ColumnLinkedToWidth : 0;

			// Save the data
			Properties.Settings.Default.TaskShowColLinked = showPersonPlace.Checked;

			// Snap the description to the new width
			AdjustColumnWidths();
		}

		private void showCategories_Click(object sender, EventArgs e)
		{
			// Update the width of the column
			colCategory.Width = showCategory.Checked ? ColumnCategoryWidth : 0;

			// Save the data
			Properties.Settings.Default.TaskShowColCategory = showCategory.Checked;

			// Snap the description to the new width
			AdjustColumnWidths();
		}

		private void showDueDate_Click(object sender, EventArgs e)
		{
			// Update the width of the column
			colDueDate.Width = showDueDate.Checked ? ColumnDueDateWidth : 0;

			// Save the data
			Properties.Settings.Default.TaskShowColDueDate = showDueDate.Checked;

			// Snap the description to the new width
			AdjustColumnWidths();
		}

		private void showSysDate_Click(object sender, EventArgs e)
		{
			// Update the width of the column
			colSysDate.Width = showSysDate.Checked ? ColumnSysDateWidth : 0;

			// Save the data
			Properties.Settings.Default.TaskShowColSysDate = showSysDate.Checked;

			// Snap the description to the new width
			AdjustColumnWidths();
		}

		#endregion

		#region Misc Helpers

		/// <summary>
		/// Recomputes toolbar and button states from the selection and row counts. Edit and the
		/// edit-person item need exactly one selected row, and delete and print need at least one.
		/// Show-columns and group need rows, and the empty-list hint shows only when enabled with
		/// no rows. Delete-all-completed needs show-all mode and a completed task still found by ID
		/// in DataManager.Tasks.
		/// </summary>
		private void EnableTaskControls(bool enabled)
		{
			if (lstTasks?.SelectedItems == null)
			{
				return;
			}

			// Until this point Goto and edit-person require exactly one selection; the block at
			// the end narrows both to selections owned by a person.
			tsbEdit.Enabled = (enabled && (1 == lstTasks.SelectedItems.Count));
			tsbDelete.Enabled = (enabled && (lstTasks.SelectedItems.Count > 0));
			btnGoto.Enabled = (enabled && (1 == lstTasks.SelectedItems.Count));
			toolStripMenuItemEditPerson.Enabled = (enabled && (1 == lstTasks.SelectedItems.Count));
			tsbPrint.Enabled = (enabled && (lstTasks.SelectedItems.Count > 0));
			tsbShowColumns.Enabled = (enabled && (lstTasks.Items.Count > 0));
			tsbGroup.Enabled = (enabled && (lstTasks.Items.Count > 0));

			panelWhatToDo.Visible = (enabled && (lstTasks.Items.Count == 0));
			tsbView.Enabled = _presenter?.HasTasks ?? false;

			List<ITask> tasks = _presenter?.Tasks?.ToList();

			bool emptyCompleted = false;
			if (_showComplete && tasks != null && tasks.Count > 0)
			{
				foreach (ITask task in tasks)
				{
					if ((task != null) && task.IsComplete)
					{
						ITask t = _presenter?.DataManager?.Tasks?.Get(task.ID);
						if (t != null)
						{
							emptyCompleted = true;
							break;
						}
					}
				}
			}
			tsbDeleteAllComplete.Enabled = (enabled && emptyCompleted); // If any are complete, we can delete complete tasks

			// Are we editing a person?
			if (1 == lstTasks.SelectedItems.Count)
			{
				var tup = lstTasks.SelectedItems[0].Tag as Tuple<ITask, object>;
				btnGoto.Enabled = (enabled && (tup?.Item2 is IPerson));
				toolStripMenuItemEditPerson.Enabled = (enabled && (tup?.Item2 is IPerson));
			}
		}

		/// <summary>
		/// The flag passed to the presenter tells it whether completed tasks are being shown; the
		/// wait cursor covers the print call.
		/// </summary>
		private void tsbPrint_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			_presenter.PrintTaskList((tsbShowAll.Checked) ? true : false);
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Clicking the empty-list hint labels moves focus to the list, so keyboard shortcuts keep
		/// working.
		/// </summary>
		private void ctrl_MouseDown(object sender, MouseEventArgs e)
		{
			lstTasks.Focus();
		}

		/// <summary>
		/// Marks every selected task complete through the presenter, then rebuilds. On the UI
		/// thread RefreshTasks runs synchronously, so the row count checked afterwards is the new
		/// one; the old index is reselected only if it still exists.
		/// </summary>
		private void menuMarkComplete_Click(object sender, EventArgs e)
		{
			if (_presenter.IsReadOnly())
			{
				return;
			}

			// The first selected index is read before the loop; with no selection this throws, so
			// the menu item is only enabled when rows are selected.
			int selIndex = lstTasks.SelectedIndices[0];
			ITask[] toMark = new ITask[lstTasks.SelectedItems.Count];

			for (int i = 0; i < lstTasks.SelectedItems.Count; i++)
			{
				Tuple<ITask, object> tup = lstTasks.SelectedItems[i].Tag as Tuple<ITask, object>;
				toMark[i] = tup.Item1;
				_presenter.UpdateTaskComplete(tup.Item1, tup.Item2, true);
			}

			RefreshTasks();

			if ((0 < lstTasks.Items.Count) && (selIndex < lstTasks.Items.Count))
			{
				SelectItem(lstTasks.Items[selIndex]);
			}
		}

		/// <summary>
		/// Opens the person editor only when the first selected task is owned by a person;
		/// place-owned and general tasks are ignored.
		/// </summary>
		private void toolStripMenuItemEditPerson_Click(object sender, EventArgs e)
		{
			IPerson person = null;

			if (lstTasks.SelectedItems.Count > 0)
			{
				var tup = lstTasks.SelectedItems[0].Tag as Tuple<ITask, object>;

				if (tup.Item2 is IPerson)
				{
					person = tup.Item2 as IPerson;
				}

				if (person != null)
				{
					_presenter.EditPerson(person);
				}
			}
		}
		/// <summary>
		/// An empty selection is saved as null, which SetCaptionLabel and ApplyCategoryFilter both
		/// treat as no filter. The list is rebuilt only when the dialog returns OK.
		/// </summary>
		private void setFiltersToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (TaskFilterDialog dlg = new TaskFilterDialog())
			{
				dlg.Categories = _presenter.GetTaskCategories();
				dlg.FilteredCategories = _presenter.GetFilterList();

				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Save the filter list
					if (dlg.FilteredCategories.Count > 0)
					{
						_presenter.SaveFilterList(dlg.FilteredCategories);
					}
					else
					{
						_presenter.SaveFilterList(null);
					}

					RefreshTasks();
				}
			}
		}

		/// <summary>
		/// First drops, and persists the removal of, any filter names that are no longer task
		/// categories. A task is kept if any of its categories is in the filter: with filter
		/// {Census}, a task tagged {Military, Census} is kept. With no filter the input is returned
		/// through a cast, which requires it to be a List&lt;ITask&gt; at runtime.
		/// </summary>
		private List<ITask> ApplyCategoryFilter(IList<ITask> taskList)
		{
			var categoryList = _presenter.GetTaskCategories();
			var filterList = _presenter.GetFilterList();


			// Remove any filter category names that are no longer in use
			bool bChanged = false;
			// Iterates backwards so that RemoveAt does not shift entries that have not been
			// visited yet.
			for (int i = filterList.Count - 1; i >= 0; i--)
			{
				string categoryName = filterList[i];
				if (!categoryList.Contains(categoryName))
				{
					// It's no longer in use, remove it from the list
					filterList.RemoveAt(i);
					bChanged = true;
				}
			}

			// Did the filter list change?  If so, save it
			if (bChanged)
			{
				_presenter.SaveFilterList(filterList);
			}

			// Do we have any filters to apply?
			if ((filterList != null) && (filterList.Count > 0))
			{
				var filterTaskList = new List<ITask>();
				foreach (ITask task in taskList)
				{
					foreach (string category in task.Categories)
					{
						if (filterList.Contains(category))
						{
							// Found a matching category
							filterTaskList.Add(task);
							break;
						}
					}
				}

				return filterTaskList; ;
			}
			else
			{
				return (List<ITask>)taskList;
			}
		}

		/// <summary>
		/// Filters can be set only when at least one task category exists.
		/// </summary>
		private void tsbView_DropDownOpening(object sender, EventArgs e)
		{
			setFiltersToolStripMenuItem.Enabled = (_presenter.GetTaskCategories().Count > 0);
		}
        
		#endregion

		/// <summary>
		/// The panel owns its presenter and disposes it along with the designer components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_presenter != null)
				{
					_presenter.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private FTM.Shared.Controls.ThemedListView lstTasks;
		private System.Windows.Forms.ColumnHeader colDescription;
		private System.Windows.Forms.ColumnHeader colLinkedTo;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button btnGoto;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton tsbAdd;
		private System.Windows.Forms.ToolStripButton tsbDelete;
		private System.Windows.Forms.ToolStripButton tsbDeleteAllComplete;
		private System.Windows.Forms.ToolStripButton tsbEdit;
		private System.Windows.Forms.Panel panelWhatToDo;
		private System.Windows.Forms.Label lblAddTaskTitle;
		private System.Windows.Forms.Label lblAddTask;
		private System.Windows.Forms.ToolStripButton tsbGroup;
		private System.Windows.Forms.ToolStripDropDownButton tsbView;
		private System.Windows.Forms.ToolStripMenuItem tsbShowAll;
		private System.Windows.Forms.ToolStripMenuItem tsbShowUncomplete;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuAddTask;
		private System.Windows.Forms.ToolStripMenuItem menuEditTask;
		private System.Windows.Forms.ToolStripMenuItem menuDeleteTask;
		private System.Windows.Forms.ToolStripMenuItem menuDeleteAllCompleteTasks;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem menuShowGroups;
		private System.Windows.Forms.ToolStripMenuItem menuFilterTaskList;
		private System.Windows.Forms.ToolStripMenuItem menuShowAll;
		private System.Windows.Forms.ToolStripMenuItem menuShowUncompleted;
		private System.Windows.Forms.ToolStripDropDownButton tsbShowColumns;
		private System.Windows.Forms.ToolStripMenuItem showPersonPlace;
		private System.Windows.Forms.ToolStripMenuItem showCategory;
		private System.Windows.Forms.ToolStripMenuItem showDueDate;
		private System.Windows.Forms.ToolStripMenuItem showSysDate;
		private System.Windows.Forms.ColumnHeader colCategory;
		private System.Windows.Forms.ColumnHeader colDueDate;
		private System.Windows.Forms.ColumnHeader colSysDate;
		public FTM.UI.Common.CaptionPanel panelTasks;
		private System.Windows.Forms.Label labelBorderBottom;
		private System.Windows.Forms.Label labelBorderRight;
		private System.Windows.Forms.Label labelBorderLeft;
		private System.Windows.Forms.ToolStripButton tsbPrint;
		private System.Windows.Forms.ToolStripMenuItem printTaskListToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private FTM.Shared.Controls.WaitControl ctlWait;
		private System.Windows.Forms.ToolStripMenuItem menuMarkComplete;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditPerson;
		private System.Windows.Forms.ToolStripMenuItem setFiltersToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem setFiltersToolStripMenuItem1;
		private System.Windows.Forms.ColumnHeader colCheckbox;

		/// <summary>
		/// Builds the controls, menus and event wiring from designer resources. The order of the
		/// column headers added here defines the Column* index constants, and grouping starts on
		/// because tsbGroup begins checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanProjectTasksPanel));
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuAddTask = new System.Windows.Forms.ToolStripMenuItem();
			this.menuEditTask = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemEditPerson = new System.Windows.Forms.ToolStripMenuItem();
			this.menuMarkComplete = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeleteTask = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeleteAllCompleteTasks = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.printTaskListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuShowGroups = new System.Windows.Forms.ToolStripMenuItem();
			this.menuFilterTaskList = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuShowUncompleted = new System.Windows.Forms.ToolStripMenuItem();
			this.setFiltersToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panelTasks = new FTM.UI.Common.CaptionPanel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.panelWhatToDo = new System.Windows.Forms.Panel();
			this.lblAddTaskTitle = new System.Windows.Forms.Label();
			this.lblAddTask = new System.Windows.Forms.Label();
			this.lstTasks = new FTM.Shared.Controls.ThemedListView();
			this.colCheckbox = new System.Windows.Forms.ColumnHeader();
			this.colDescription = new System.Windows.Forms.ColumnHeader();
			this.colLinkedTo = new System.Windows.Forms.ColumnHeader();
			this.colCategory = new System.Windows.Forms.ColumnHeader();
			this.colDueDate = new System.Windows.Forms.ColumnHeader();
			this.colSysDate = new System.Windows.Forms.ColumnHeader();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.tsbAdd = new System.Windows.Forms.ToolStripButton();
			this.tsbEdit = new System.Windows.Forms.ToolStripButton();
			this.tsbDelete = new System.Windows.Forms.ToolStripButton();
			this.tsbDeleteAllComplete = new System.Windows.Forms.ToolStripButton();
			this.tsbGroup = new System.Windows.Forms.ToolStripButton();
			this.tsbView = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsbShowAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbShowUncomplete = new System.Windows.Forms.ToolStripMenuItem();
			this.setFiltersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbShowColumns = new System.Windows.Forms.ToolStripDropDownButton();
			this.showPersonPlace = new System.Windows.Forms.ToolStripMenuItem();
			this.showCategory = new System.Windows.Forms.ToolStripMenuItem();
			this.showDueDate = new System.Windows.Forms.ToolStripMenuItem();
			this.showSysDate = new System.Windows.Forms.ToolStripMenuItem();
			this.tsbPrint = new System.Windows.Forms.ToolStripButton();
			this.labelBorderLeft = new System.Windows.Forms.Label();
			this.labelBorderRight = new System.Windows.Forms.Label();
			this.labelBorderBottom = new System.Windows.Forms.Label();
			this.ctlWait = new FTM.Shared.Controls.WaitControl();
			this.btnGoto = new System.Windows.Forms.Button();
			this.contextMenu.SuspendLayout();
			this.panelTasks.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.panelWhatToDo.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenu
			// 
			resources.ApplyResources(this.contextMenu, "contextMenu");
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuAddTask,
				this.menuEditTask,
				this.toolStripMenuItemEditPerson,
				this.menuMarkComplete,
				this.menuDeleteTask,
				this.menuDeleteAllCompleteTasks,
				this.toolStripMenuItem1,
				this.printTaskListToolStripMenuItem,
				this.toolStripMenuItem2,
				this.menuShowGroups,
				this.menuFilterTaskList});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			// 
			// menuAddTask
			// 
			resources.ApplyResources(this.menuAddTask, "menuAddTask");
			this.menuAddTask.Name = "menuAddTask";
			this.menuAddTask.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// menuEditTask
			// 
			resources.ApplyResources(this.menuEditTask, "menuEditTask");
			this.menuEditTask.Name = "menuEditTask";
			this.menuEditTask.Click += new System.EventHandler(this.tsbEdit_Click);
			// 
			// toolStripMenuItemEditPerson
			// 
			resources.ApplyResources(this.toolStripMenuItemEditPerson, "toolStripMenuItemEditPerson");
			this.toolStripMenuItemEditPerson.Name = "toolStripMenuItemEditPerson";
			this.toolStripMenuItemEditPerson.Click += new System.EventHandler(this.toolStripMenuItemEditPerson_Click);
			// 
			// menuMarkComplete
			// 
			resources.ApplyResources(this.menuMarkComplete, "menuMarkComplete");
			this.menuMarkComplete.Name = "menuMarkComplete";
			this.menuMarkComplete.Click += new System.EventHandler(this.menuMarkComplete_Click);
			// 
			// menuDeleteTask
			// 
			resources.ApplyResources(this.menuDeleteTask, "menuDeleteTask");
			this.menuDeleteTask.Name = "menuDeleteTask";
			this.menuDeleteTask.Click += new System.EventHandler(this.tsbDelete_Click);
			// 
			// menuDeleteAllCompleteTasks
			// 
			resources.ApplyResources(this.menuDeleteAllCompleteTasks, "menuDeleteAllCompleteTasks");
			this.menuDeleteAllCompleteTasks.Name = "menuDeleteAllCompleteTasks";
			this.menuDeleteAllCompleteTasks.Click += new System.EventHandler(this.tsbDeleteAllComplete_Click);
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// printTaskListToolStripMenuItem
			// 
			resources.ApplyResources(this.printTaskListToolStripMenuItem, "printTaskListToolStripMenuItem");
			this.printTaskListToolStripMenuItem.Name = "printTaskListToolStripMenuItem";
			this.printTaskListToolStripMenuItem.Click += new System.EventHandler(this.tsbPrint_Click);
			// 
			// toolStripMenuItem2
			// 
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			// 
			// menuShowGroups
			// 
			resources.ApplyResources(this.menuShowGroups, "menuShowGroups");
			this.menuShowGroups.Name = "menuShowGroups";
			this.menuShowGroups.Click += new System.EventHandler(this.mnuGroup_Click);
			// 
			// menuFilterTaskList
			// 
			resources.ApplyResources(this.menuFilterTaskList, "menuFilterTaskList");
			this.menuFilterTaskList.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menuShowAll,
				this.menuShowUncompleted,
				this.setFiltersToolStripMenuItem1});
			this.menuFilterTaskList.Name = "menuFilterTaskList";
			// 
			// menuShowAll
			// 
			resources.ApplyResources(this.menuShowAll, "menuShowAll");
			this.menuShowAll.Name = "menuShowAll";
			this.menuShowAll.Click += new System.EventHandler(this.tsbShowAll_Click);
			// 
			// menuShowUncompleted
			// 
			resources.ApplyResources(this.menuShowUncompleted, "menuShowUncompleted");
			this.menuShowUncompleted.Name = "menuShowUncompleted";
			this.menuShowUncompleted.Click += new System.EventHandler(this.tsbShowUncomplete_Click);
			// 
			// setFiltersToolStripMenuItem1
			// 
			resources.ApplyResources(this.setFiltersToolStripMenuItem1, "setFiltersToolStripMenuItem1");
			this.setFiltersToolStripMenuItem1.Name = "setFiltersToolStripMenuItem1";
			this.setFiltersToolStripMenuItem1.Click += new System.EventHandler(this.setFiltersToolStripMenuItem_Click);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
			// 
			// panelTasks
			// 
			resources.ApplyResources(this.panelTasks, "panelTasks");
			this.panelTasks.BackColor = System.Drawing.Color.FromArgb(242, 245, 249);
			this.panelTasks.BorderColor = System.Drawing.Color.FromArgb(158, 178, 201);
			this.panelTasks.BorderRoundedBottom = true;
			this.panelTasks.BorderRoundedTop = true;
			this.panelTasks.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTasks.CaptionFont = null;
			this.panelTasks.CaptionForeColor = System.Drawing.Color.FromArgb(32, 64, 96);
			this.panelTasks.CaptionGradientBegin = System.Drawing.Color.FromArgb(158, 178, 201);
			this.panelTasks.CaptionGradientEnd = System.Drawing.Color.FromArgb(96, 116, 160);
			this.panelTasks.CaptionGradientPaint = false;
			this.panelTasks.CaptionHeight = 27;
			this.panelTasks.CaptionTextWidth = -1;
			this.panelTasks.CaptionVisible = true;
			this.panelTasks.Controls.Add(this.panelBottom);
			this.panelTasks.Controls.Add(this.btnGoto);
			this.panelTasks.FixResize = false;
			this.panelTasks.Name = "panelTasks";
			this.panelTasks.PanelGradientPaint = false;
			this.panelTasks.TabStop = true;
			// 
			// panelBottom
			// 
			resources.ApplyResources(this.panelBottom, "panelBottom");
			this.panelBottom.Controls.Add(this.panelWhatToDo);
			this.panelBottom.Controls.Add(this.lstTasks);
			this.panelBottom.Controls.Add(this.toolStrip);
			this.panelBottom.Controls.Add(this.labelBorderLeft);
			this.panelBottom.Controls.Add(this.labelBorderRight);
			this.panelBottom.Controls.Add(this.labelBorderBottom);
			this.panelBottom.Controls.Add(this.ctlWait);
			this.panelBottom.Name = "panelBottom";
			// 
			// panelWhatToDo
			// 
			resources.ApplyResources(this.panelWhatToDo, "panelWhatToDo");
			this.panelWhatToDo.Controls.Add(this.lblAddTaskTitle);
			this.panelWhatToDo.Controls.Add(this.lblAddTask);
			this.panelWhatToDo.Name = "panelWhatToDo";
			// 
			// lblAddTaskTitle
			// 
			resources.ApplyResources(this.lblAddTaskTitle, "lblAddTaskTitle");
			this.lblAddTaskTitle.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddTaskTitle.Name = "lblAddTaskTitle";
			this.lblAddTaskTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ctrl_MouseDown);
			// 
			// lblAddTask
			// 
			resources.ApplyResources(this.lblAddTask, "lblAddTask");
			this.lblAddTask.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblAddTask.ForeColor = System.Drawing.Color.DarkGray;
			this.lblAddTask.Name = "lblAddTask";
			this.lblAddTask.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ctrl_MouseDown);
			// 
			// lstTasks
			// 
			resources.ApplyResources(this.lstTasks, "lstTasks");
			this.lstTasks.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstTasks.CheckBoxes = true;
			this.lstTasks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colCheckbox,
				this.colDescription,
				this.colLinkedTo,
				this.colCategory,
				this.colDueDate,
				this.colSysDate});
			this.lstTasks.ContextMenuStrip = this.contextMenu;
			this.lstTasks.FullRowSelect = true;
			this.lstTasks.HideSelection = false;
			this.lstTasks.MultiSelect = false;
			this.lstTasks.Name = "lstTasks";
			this.lstTasks.OwnerDraw = true;
			this.lstTasks.ShowItemToolTips = true;
			this.lstTasks.SmallImageList = this.imageList;
			this.lstTasks.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstTasks.UseCompatibleStateImageBehavior = false;
			this.lstTasks.UseThemedColor = true;
			this.lstTasks.View = System.Windows.Forms.View.Details;
			this.lstTasks.DrawListSubItem += new System.EventHandler<FTM.Shared.Controls.DrawThemedListViewSubItemEventArgs>(this.lstTasks_DrawListSubItem);
			this.lstTasks.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstTasks_ColumnClick);
			this.lstTasks.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lstTasks_ColumnWidthChanged);
			this.lstTasks.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstTasks_ItemCheck);
			this.lstTasks.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstTasks_ItemChecked);
			this.lstTasks.SelectedIndexChanged += new System.EventHandler(this.lstTasks_SelectedIndexChanged);
			this.lstTasks.DoubleClick += new System.EventHandler(this.lstTasks_DoubleClick);
			this.lstTasks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstTasks_KeyDown);
			this.lstTasks.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstTasks_KeyUp);
			this.lstTasks.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstTasks_MouseClick);
			// 
			// colCheckbox
			// 
			resources.ApplyResources(this.colCheckbox, "colCheckbox");
			// 
			// colDescription
			// 
			resources.ApplyResources(this.colDescription, "colDescription");
			// 
			// colLinkedTo
			// 
			resources.ApplyResources(this.colLinkedTo, "colLinkedTo");
			// 
			// colCategory
			// 
			resources.ApplyResources(this.colCategory, "colCategory");
			// 
			// colDueDate
			// 
			resources.ApplyResources(this.colDueDate, "colDueDate");
			// 
			// colSysDate
			// 
			resources.ApplyResources(this.colSysDate, "colSysDate");
			// 
			// toolStrip
			// 
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsbAdd,
				this.tsbEdit,
				this.tsbDelete,
				this.tsbDeleteAllComplete,
				this.tsbGroup,
				this.tsbView,
				this.tsbShowColumns,
				this.tsbPrint});
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.TabStop = true;
			// 
			// tsbAdd
			// 
			resources.ApplyResources(this.tsbAdd, "tsbAdd");
			this.tsbAdd.Name = "tsbAdd";
			this.tsbAdd.Click += new System.EventHandler(this.tsbAdd_Click);
			// 
			// tsbEdit
			// 
			resources.ApplyResources(this.tsbEdit, "tsbEdit");
			this.tsbEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbEdit.Name = "tsbEdit";
			this.tsbEdit.Click += new System.EventHandler(this.tsbEdit_Click);
			// 
			// tsbDelete
			// 
			resources.ApplyResources(this.tsbDelete, "tsbDelete");
			this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbDelete.Name = "tsbDelete";
			this.tsbDelete.Click += new System.EventHandler(this.tsbDelete_Click);
			// 
			// tsbDeleteAllComplete
			// 
			resources.ApplyResources(this.tsbDeleteAllComplete, "tsbDeleteAllComplete");
			this.tsbDeleteAllComplete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbDeleteAllComplete.Name = "tsbDeleteAllComplete";
			this.tsbDeleteAllComplete.Click += new System.EventHandler(this.tsbDeleteAllComplete_Click);
			// 
			// tsbGroup
			// 
			resources.ApplyResources(this.tsbGroup, "tsbGroup");
			this.tsbGroup.Checked = true;
			this.tsbGroup.CheckOnClick = true;
			this.tsbGroup.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbGroup.Name = "tsbGroup";
			this.tsbGroup.Click += new System.EventHandler(this.tsbGroup_Click);
			// 
			// tsbView
			// 
			resources.ApplyResources(this.tsbView, "tsbView");
			this.tsbView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsbShowAll,
				this.tsbShowUncomplete,
				this.setFiltersToolStripMenuItem});
			this.tsbView.Name = "tsbView";
			this.tsbView.DropDownOpening += new System.EventHandler(this.tsbView_DropDownOpening);
			// 
			// tsbShowAll
			// 
			resources.ApplyResources(this.tsbShowAll, "tsbShowAll");
			this.tsbShowAll.Name = "tsbShowAll";
			this.tsbShowAll.Click += new System.EventHandler(this.tsbShowAll_Click);
			// 
			// tsbShowUncomplete
			// 
			resources.ApplyResources(this.tsbShowUncomplete, "tsbShowUncomplete");
			this.tsbShowUncomplete.Name = "tsbShowUncomplete";
			this.tsbShowUncomplete.Click += new System.EventHandler(this.tsbShowUncomplete_Click);
			// 
			// setFiltersToolStripMenuItem
			// 
			resources.ApplyResources(this.setFiltersToolStripMenuItem, "setFiltersToolStripMenuItem");
			this.setFiltersToolStripMenuItem.Name = "setFiltersToolStripMenuItem";
			this.setFiltersToolStripMenuItem.Click += new System.EventHandler(this.setFiltersToolStripMenuItem_Click);
			// 
			// tsbShowColumns
			// 
			resources.ApplyResources(this.tsbShowColumns, "tsbShowColumns");
			this.tsbShowColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbShowColumns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.showPersonPlace,
				this.showCategory,
				this.showDueDate,
				this.showSysDate});
			this.tsbShowColumns.Name = "tsbShowColumns";
			// 
			// showPersonPlace
			// 
			resources.ApplyResources(this.showPersonPlace, "showPersonPlace");
			this.showPersonPlace.Checked = true;
			this.showPersonPlace.CheckOnClick = true;
			this.showPersonPlace.CheckState = System.Windows.Forms.CheckState.Checked;
			this.showPersonPlace.Name = "showPersonPlace";
			this.showPersonPlace.Click += new System.EventHandler(this.showPersonPlace_Click);
			// 
			// showCategory
			// 
			resources.ApplyResources(this.showCategory, "showCategory");
			this.showCategory.CheckOnClick = true;
			this.showCategory.Name = "showCategory";
			this.showCategory.Click += new System.EventHandler(this.showCategories_Click);
			// 
			// showDueDate
			// 
			resources.ApplyResources(this.showDueDate, "showDueDate");
			this.showDueDate.CheckOnClick = true;
			this.showDueDate.Name = "showDueDate";
			this.showDueDate.Click += new System.EventHandler(this.showDueDate_Click);
			// 
			// showSysDate
			// 
			resources.ApplyResources(this.showSysDate, "showSysDate");
			this.showSysDate.CheckOnClick = true;
			this.showSysDate.Name = "showSysDate";
			this.showSysDate.Click += new System.EventHandler(this.showSysDate_Click);
			// 
			// tsbPrint
			// 
			resources.ApplyResources(this.tsbPrint, "tsbPrint");
			this.tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbPrint.Name = "tsbPrint";
			this.tsbPrint.Click += new System.EventHandler(this.tsbPrint_Click);
			// 
			// labelBorderLeft
			// 
			resources.ApplyResources(this.labelBorderLeft, "labelBorderLeft");
			this.labelBorderLeft.BackColor = System.Drawing.SystemColors.ControlDark;
			this.labelBorderLeft.Name = "labelBorderLeft";
			// 
			// labelBorderRight
			// 
			resources.ApplyResources(this.labelBorderRight, "labelBorderRight");
			this.labelBorderRight.BackColor = System.Drawing.SystemColors.ControlDark;
			this.labelBorderRight.Name = "labelBorderRight";
			// 
			// labelBorderBottom
			// 
			resources.ApplyResources(this.labelBorderBottom, "labelBorderBottom");
			this.labelBorderBottom.BackColor = System.Drawing.SystemColors.ControlDark;
			this.labelBorderBottom.Name = "labelBorderBottom";
			// 
			// ctlWait
			// 
			resources.ApplyResources(this.ctlWait, "ctlWait");
			this.ctlWait.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.ctlWait.CausesValidation = false;
			this.ctlWait.Name = "ctlWait";
			// 
			// btnGoto
			// 
			resources.ApplyResources(this.btnGoto, "btnGoto");
			this.btnGoto.Name = "btnGoto";
			this.btnGoto.UseVisualStyleBackColor = true;
			this.btnGoto.Click += new System.EventHandler(this.btnGoto_Click);
			// 
			// PlanProjectTasksPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.panelTasks);
			this.Name = "PlanProjectTasksPanel";
			this.contextMenu.ResumeLayout(false);
			this.panelTasks.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.panelWhatToDo.ResumeLayout(false);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
