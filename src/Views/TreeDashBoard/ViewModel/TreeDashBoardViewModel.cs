/*
 * Drives a dashboard made of a list of tree groups and the content panel of the selected group.
 * Each group and its content are created lazily; the constructor selects the recent group. The
 * SelectedView setter is the single switch point: it deactivates the old content, activates the
 * new content and toggles IsActive on the ancestry panel. Typing search text swaps to the search
 * group and remembers the previous view, which is restored when the text is cleared or the search
 * is cancelled. Close, hide and window-close requests reset search and selection before the base
 * handling runs.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.Shared.Interfaces;
using FTM.Shared.TreeVault;
using FTM.UI.Common.ClosableBase;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.GroupItem;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel
{
	/// <summary>
	/// ViewModel of search tree dashboard
	/// </summary>
	public class TreeDashBoardViewModel : CloseableViewModel
	{
		/// <summary>
		/// Possible views
		/// </summary>
		public enum TreeDashBoardView
		{
			/// <summary>
			/// Recent
			/// </summary>
			Recent,
			/// <summary>
			/// FtmFolder
			/// </summary>
			FtmFolder,
			/// <summary>
			/// Import
			/// </summary>
			Import,
			/// <summary>
			/// Ancestry
			/// </summary>
			Ancestry,
			/// <summary>
			/// TreeVault
			/// </summary>
			TreeVault
		}

		/// <summary>
		/// These are Lazy, so a group is built only when GroupItems, SwitchToView or a search first
		/// reads its Value.
		/// </summary>
		private readonly Lazy<GroupItemViewModel> _ancestryGroup;
		private readonly Lazy<GroupItemViewModel> _ftmFolderGroup;
		private readonly Lazy<GroupItemViewModel> _importGroup;
		private readonly Lazy<GroupItemViewModel> _recentGroup;
		private readonly Lazy<GroupItemSearchViewModel> _searchGroup;
		/// <summary>
		/// The separator is a spacer item with a fixed height of 20 that sits between the FtmFolder
		/// and Ancestry groups in GroupItems.
		/// </summary>
		private readonly Lazy<GroupItemSeparatorViewModel> _separator = new Lazy<GroupItemSeparatorViewModel>(() => new GroupItemSeparatorViewModel { Height = 20});
		private readonly Lazy<GroupItemViewModel> _treeVaultGroup;
		private IWin32Window _thisWindow;
		private readonly WorkItem _workItem;

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeDashBoardViewModel(WorkItem workItem)
		{
			_workItem = workItem;

			// None of these factories runs here, except the recent one, which the selection at the
			// end of the constructor forces.
			_searchGroup = new Lazy<GroupItemSearchViewModel>(SearchItemFactory);
			_recentGroup = new Lazy<GroupItemViewModel>(RecentItemFactory);
			_ftmFolderGroup = new Lazy<GroupItemViewModel>(FtmFolderItemFactory);
			_importGroup = new Lazy<GroupItemViewModel>(ImportItemFactory);
			_treeVaultGroup = new Lazy<GroupItemViewModel>(TreeVaultItemFactory);
			_ancestryGroup = new Lazy<GroupItemViewModel>(AncestryItemFactory);

			// The CanExecute delegates read the work item's command status each time they are
			// evaluated, so availability follows that status.
			Browse = new RelayCommand(OnBrowse, OnCanBrowse);
			NewTree = new RelayCommand(OnNewTree, OnCanNewTree);
			HelpCommand = new RelayCommand(OnHelpCommand);

			//this makes recentGroup the default view, 
			//and it needs to be called at initialization, 
			//because it adds highlighting
			SelectedListItem = _recentGroup.Value;
		}

		/// <summary>
		/// Search group
		/// </summary>
		public GroupItemSearchViewModel SearchGroup => _searchGroup.Value;

		/// <summary>
		/// This win32 instance
		/// </summary>
		public IWin32Window ThisWin32Window
		{
			set { _thisWindow = value; }
		}

		/// <summary>
		/// Type of group item
		/// </summary>
		public IEnumerable<GroupItemBaseViewModel> GroupItems
		{
			// Each enumeration reads every Value, so listing the groups creates all six items. The
			// search group is not listed and is created only through SearchGroup or a search.
			get
			{
				yield return _recentGroup.Value;
				yield return _importGroup.Value;
				yield return _ftmFolderGroup.Value;
				yield return _separator.Value;
				yield return _ancestryGroup.Value;
				yield return _treeVaultGroup.Value;
			}
		}

		/// <summary>
		/// Update the dashboard (used to refresh lists of trees)
		/// </summary>
		public void Update()
		{
			// Alerts are refreshed first, and non-selected groups are updated there. The selected
			// group is updated once here, which is why UpdateAlerts skips it.
			UpdateAlerts();

			SelectedListItem?.Update();
		}

		private void UpdateAlerts()
		{
			foreach (var groupItem in GroupItems)
			{
				// The "!= true" test skips both a null ContentModel and content not yet created,
				// so refreshing alerts never forces a panel into existence.
				if (groupItem.ContentModel?.IsValueCreated != true)
				{
					continue;
				}

				var alertObject = groupItem.ContentModel.Value as IHasAlertState;
				alertObject?.RiseHasAlertChanged();

				// The selected group is skipped here because Update calls it right after, and
				// including it would update it twice.
				if (groupItem != SelectedListItem)
				{
					groupItem.Update();
				}
			}
		}

		/// <summary>
		/// Switch to a specific view. Used for external components
		/// </summary>
		/// <param name="treeDashBoardView"></param>
		public void SwitchToView(TreeDashBoardView treeDashBoardView)
		{
			// Search is not a target here; the search view is entered only through SearchText
			// changes.
			switch (treeDashBoardView)
			{
				case TreeDashBoardView.Recent:
					SelectedListItem = _recentGroup.Value;
					break;
				case TreeDashBoardView.FtmFolder:
					SelectedListItem = _ftmFolderGroup.Value;
					break;
				case TreeDashBoardView.Import:
					SelectedListItem = _importGroup.Value;
					break;
				case TreeDashBoardView.Ancestry:
					SelectedListItem = _ancestryGroup.Value;
					break;
				case TreeDashBoardView.TreeVault:
					SelectedListItem = _treeVaultGroup.Value;
					break;
				default:
					// An undefined value, such as an int cast to the enum, ends up here.
					throw new ArgumentOutOfRangeException(nameof(treeDashBoardView), treeDashBoardView, null);
			}
		}

		/// <summary>
		/// Currently selected list item from Left
		/// </summary>
		public GroupItemBaseViewModel SelectedListItem
		{
			// While search results show, this returns null, so the left list shows no selection.
			// The setter simply forwards to SelectedView.
			get => _selectedView is GroupItemSearchViewModel ? null : _selectedView;
			set { SelectedView = value; }
		}

		private GroupItemBaseViewModel _selectedView;

		/// <summary>
		/// Gets or sets selected view
		/// </summary>
		public GroupItemBaseViewModel SelectedView
		{
			get => _selectedView;
			set
			{
				// Returning on the same instance avoids deactivating and reactivating content that
				// is already showing.
				if (_selectedView == value)
				{
					return;
				}
				(_selectedView?.ContentModel?.Value as IViewModelActivatable)?.OnDeactivated();

				// The steps run in a fixed order: the outgoing content is deactivated and its
				// ancestry flag cleared before the swap, and the incoming content is flagged and
				// activated after it. Reading ContentModel.Value creates the content, so selecting
				// a group instantiates its panel.
				CheckAncestryDasboard(_selectedView, false);

				_selectedView = value;

				CheckAncestryDasboard(_selectedView, true);

				(_selectedView?.ContentModel?.Value as IViewModelActivatable)?.OnActivated();

				// Both properties are raised because SelectedListItem is derived from the same
				// field.
				RaisePropertyChanged(nameof(SelectedView));
				RaisePropertyChanged(nameof(SelectedListItem));
			}
		}

		private void CheckAncestryDasboard(GroupItemBaseViewModel selectedView, bool isActive)
		{
			// Anything other than an ancestry panel, including null, is left untouched.
			var ancestryDasboard = selectedView?.ContentModel?.Value as AncestryDashboardPanelViewModel;
			if (ancestryDasboard != null)
			{
				ancestryDasboard.IsActive = isActive;
			}
		}

		private GroupItemViewModel FtmFolderItemFactory()
		{
			return new GroupItemFtmFolderViewModel(_workItem) { Name = GlobalStrings.TreesExplorer_FtmFolder, ImageResource = GroupItemViewModel.FtmFolderKey };
		}

		private GroupItemViewModel ImportItemFactory()
		{
			// Import and Ancestry are plain group items with lazily created content, while Recent
			// and FtmFolder use subclasses that take the work item.
			return new GroupItemViewModel { Name = GlobalStrings.TreesExplorer_AllFiles, ImageResource = GroupItemViewModel.ImportKey, ContentModel = new Lazy<UpdatableViewModel>(() => new FtmImportViewModel(_workItem)) };
		}

		private GroupItemViewModel RecentItemFactory()
		{
			return new GroupItemRecentViewModel(_workItem) { Name = GlobalStrings.TreesExplorer_Recent, ImageResource = GroupItemViewModel.RecentKey };
		}

		public Visibility SearchGroupVisibility => Visibility.Visible;

		private GroupItemSearchViewModel SearchItemFactory()
		{
			// The search content is created lazily, and its vault-tree request is wired at that
			// moment, so each SearchViewModel is subscribed once.
			var searchGroup = new GroupItemSearchViewModel(() =>
			{
				var searchViewModel = new SearchViewModel(_workItem);
				searchViewModel.FindTreeVaultTreeRequested += Vm_FindTreeVaultTreeRequested;
				return searchViewModel;
			});
			// This handler is what switches the dashboard into and out of search.
			searchGroup.PropertyChanged += SearchOnPropertyChanged;

			return searchGroup;
		}

		/// <summary>
		/// find Local Tree Vault Tree
		/// </summary>
		private void Vm_FindTreeVaultTreeRequested()
		{
			// The vault group is selected first, so its content exists and is activated before it
			// is asked to find the local tree.
			SelectedView = _treeVaultGroup.Value;
			(_treeVaultGroup.Value?.ContentModel?.Value as TreeVaultDashboardPanelViewModel).FindLocalTreeVaultTree();
		}

		/// <summary>
		/// Holds the non-search view to return to when search ends; null means there is nothing to
		/// restore.
		/// </summary>
		GroupItemBaseViewModel previousView;
		private void SearchOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch (propertyChangedEventArgs.PropertyName)
			{
				// Example: from Recent, typing "a" saves Recent and shows search; typing "ab"
				// keeps Recent saved, because the current view is already the search group.
				// Clearing the text then returns to Recent.
				case nameof(GroupItemSearchViewModel.SearchText) when sender is GroupItemSearchViewModel searchGroupItem:
					if (!string.IsNullOrEmpty(searchGroupItem.SearchText))
					{
						switch (SelectedView)
						{
							case GroupItemSearchViewModel _:
								//do nothing
								break;
							default:
								previousView = SelectedView;
								break;
						}

						SelectedView = _searchGroup.Value;

						// The search runs only if the search content exists and the text is still
						// non-empty.
						if (_searchGroup.Value.ContentModel.IsValueCreated &&
							_searchGroup.Value.ContentModel.Value is SearchViewModel searchVm && !string.IsNullOrEmpty(_searchGroup.Value.SearchText))
							searchVm.StartSearch(_searchGroup.Value.SearchText);
					}
					else if (_searchGroup.Value.ContentModel.Value is SearchViewModel searchVm)
					{
						// The loading is cancelled before the saved view is restored. Reading
						// Value here creates the search content if it did not exist yet.
						searchVm.CancelLoading();

						if (previousView != null)
						{
							SelectedView = previousView;
						}

						previousView = null;
					}
					break;
				// Cancel is handled only while the search view is showing and its Canceled flag is
				// true.
				case nameof(GroupItemSearchViewModel.Canceled) when SelectedView is GroupItemSearchViewModel gisvm && gisvm.Canceled:
					(_searchGroup.Value.ContentModel.Value as SearchViewModel)?.CancelLoading();

					if (previousView != null)
					{
						SelectedView = previousView;
					}

					previousView = null;
					break;
			}
		}

		private GroupItemViewModel TreeVaultItemFactory()
		{
			// The vault group alerts, until its panel is opened, when the file-watcher service says
			// the original file was removed (as the panel's own alert does); a missing work item
			// or service means no alert.
			return new GroupItemTreeVaultViewModel(() => _workItem?.Services?.Get<IExistenceOriginalFileWatcher>()?.OriginalFileStatus == OriginalFileStatus.AbruptlyRemoved, 
				() => new TreeVaultDashboardPanelViewModel(_workItem));
		}

		private GroupItemViewModel AncestryItemFactory()
		{
			return new GroupItemViewModel { Name = "Ancestry", ImageResource = GroupItemViewModel.AncestryKey, ContentModel = new Lazy<UpdatableViewModel>(() => new AncestryDashboardPanelViewModel(_workItem)) };
		}

		private void ReInitialize()
		{
			// The check avoids creating the search group just to clear it. Setting the text to
			// null fires SearchOnPropertyChanged, which cancels loading and restores the saved
			// view, and then the selection is forced to Recent.
			if (_searchGroup.IsValueCreated)
			{
				_searchGroup.Value.SearchText = null;
			}

			SelectedListItem = _recentGroup.Value;
		}

		/// <summary>
		/// Each of the three close or hide paths resets the dashboard before running the base
		/// behaviour.
		/// </summary>
		protected override void OnClosingRequest(bool? result = null)
		{
			ReInitialize();
			base.OnClosingRequest(result);
		}

		public override void OnHideRequest()
		{
			ReInitialize();
			base.OnHideRequest();
		}

		public override void RaiseWindowClosingRequest()
		{
			ReInitialize();
			base.RaiseWindowClosingRequest();
		}

		public ICommand Browse { get; }

		private bool OnCanBrowse() 
		{
			// The command is available only while the work item's "OpenFtmDialog" command is
			// enabled.
			return _workItem.Commands["OpenFtmDialog"].Status == CommandStatus.Enabled;
		}

		private void OnBrowse() 
		{
			// The dashboard is hidden, which also resets it, before the dialog command runs. If
			// the command sets Cancel, the dashboard is shown again.
			OnHideRequest();

			var cancelEventArgs = new CancelEventArgs();
			((Microsoft.Practices.SmartClient.Library.Commands.MyCommand)_workItem.Commands["OpenFtmDialog"]).Execute(cancelEventArgs);

			if (cancelEventArgs.Cancel)
			{
				base.OnShowRestoreRequest();
			}
		}

		public ICommand NewTree { get; }

		private bool OnCanNewTree()
		{
			// Both work-item commands must be enabled, because OnNewTree runs both of them.
			return _workItem.Commands["Plan_View"].Status == CommandStatus.Enabled && _workItem.Commands["CreateNewDatabase"].Status == CommandStatus.Enabled;
		}

		private void OnNewTree()
		{
			OnHideRequest();

			// "Plan_View" runs before "CreateNewDatabase".
			_workItem.Commands["Plan_View"].Execute();
			_workItem.Commands["CreateNewDatabase"].Execute();
		}

		public ICommand HelpCommand { get; }

		private void OnHelpCommand()
		{
            // Opens a fixed topic in the help file located by Utils.
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "c_Plan/Using_Tree_Browser.htm");
        }

        internal void MRUChanged()
		{
			// Reading these Values creates the vault group and its panel if they did not exist
			// yet. The call reaches the panel only when it is a TreeVaultDashboardPanelViewModel.
			if (_treeVaultGroup?.Value.ContentModel?.Value is TreeVaultDashboardPanelViewModel vm)
			{
				vm.MRUChanged();
			}
		}
	}
}
