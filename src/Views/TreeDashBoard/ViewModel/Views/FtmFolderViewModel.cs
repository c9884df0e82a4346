/*
 * Lists the supported tree files found in one chosen folder and keeps that list in step with the
 * disk. The folder comes from the ProjectFolder setting and from FolderBrowser. A settings change
 * is copied into FolderBrowser, and a new SelectedPath is written back to the setting, replaces
 * the FileSystemWatcher and reloads. Watcher events for created, renamed or changed files call
 * Reload, while a deletion removes the matching entry in place and moves the selection.
 * PopulateTrees fills the list by loading each file through ProviderDB and adding it with AddTree
 * in parallel tasks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FTM.Shared;
using FTM.Shared.Interfaces;
using FTM.UI.Common;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.UI.PlanModule.SearchManager.DbInfoReader;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
    /// <summary>
    /// Model for TreeFoldersPanel
    /// </summary>
    public class FtmFolderViewModel : TreesViewModelBase
    {
        #region private fields
        /// <summary>
        /// Matches every file; IsSupported narrows both the watcher events and the directory scan
        /// down to tree extensions.
        /// </summary>
        private const string FileSearchMask = @"*.*";
        #endregion

        #region public fields
        /// <summary>
        /// IsSupported lowercases the extension before the set lookup, so only lower-case entries
        /// with a leading dot, as Path.GetExtension returns, can ever match.
        /// </summary>
        private readonly ICollection<string> _extensionsToSearch =
            new HashSet<string>(PlanNewProjectPanel.CloudSyncUI.ViewModel.Utils.LocalSupportedExtensions);

        /// <summary>
        /// FileSystemWatcher for watching folder changes.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher;
        #endregion

        /// <summary>
        /// Initializes the FtmFolderViewModel object. 
        /// </summary>
        public FtmFolderViewModel(WorkItem workItem) : base(workItem, false)
        {
            Header = GlobalStrings.FtmFolderTitle;
            FolderBrowser = new FolderBrowserViewModel();
            FolderBrowser.PropertyChanged += FolderBrowser_PropertyChanged;

            try
            {
                FolderBrowser.SelectedPath = Settings.Default.ProjectFolder;
            }
            catch
            {
                // ignored
            }

            Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        private FileSystemWatcher CreateFileSystemWatcher(string path)
        {
            // Created and renamed files reload only when their extension is supported, deletions
            // are handled in place, and changes reload only for files already in the list.
            var watcher = new FileSystemWatcher(path, FileSearchMask);
            watcher.Created += (s, e) => RunReloadIfCurrentWatcherIsSender(s, e.FullPath);
            watcher.Deleted += FileSystemWatcher_FileDeleted;
            watcher.Renamed += (s, e) => RunReloadIfCurrentWatcherIsSender(s, e.FullPath);
            watcher.Changed += (s, e) =>
            {
                // if created tree changed (to catch rename from temp to solid)
                if (NewTreeChanged(e.FullPath))
                {
                    RunReloadIfCurrentWatcherIsSender(s, e.FullPath, false);
                }
            };

            return watcher;
        }

        private void FileSystemWatcher_FileDeleted(object sender, FileSystemEventArgs e)
        {
            Execute(() =>
            {
                // Finds the entry whose local path equals the deleted path, ignoring case;
                // deletions of files not in the list end here.
                var deletedTreeHolder = Trees.FirstOrDefault(i => i.TreeInfo is LocalTreeInfo treeInfo && treeInfo.TreeFilePath.Equals(e.FullPath, StringComparison.OrdinalIgnoreCase));
                if (deletedTreeHolder == null) return;

                // The index is taken from the default view before removal, so it follows the order
                // the view presents, not the raw collection order.
                var view = (CollectionView)CollectionViewSource.GetDefaultView(Trees);
                var indexOfDeletedTreeHolder = view.IndexOf(deletedTreeHolder);

                Trees.Remove(deletedTreeHolder);

                // Selects the neighbour above the removed item: removing index 3 selects the item
                // now at index 2, and removing index 0 selects the new first item, or nothing if
                // the list is now empty.
                if (indexOfDeletedTreeHolder == 0) indexOfDeletedTreeHolder = view.Count > 0 ? 0 : -1;
                else indexOfDeletedTreeHolder--;

                SelectedItem = indexOfDeletedTreeHolder < 0 ? null : view.GetItemAt(indexOfDeletedTreeHolder) as TreeDetailsViewModelBase;
            });
        }

        private bool IsSupported(string filePath)
        {
            return !string.IsNullOrEmpty(filePath)
                   && _extensionsToSearch.Contains(Path.GetExtension(filePath).ToLowerInvariant());
        }

        /// <summary>
        /// True only for a supported file whose path already appears in the list, compared without
        /// case; the lookup runs through Execute and result is read after Execute returns.
        /// </summary>
        private bool NewTreeChanged(string changePath)
        {
            // early exit
            if (!IsSupported(changePath)) return false;

            var result = false;
            Execute(() =>
            {
                result = Trees.OfType<LocalTreeDetailViewModel>().Any(tree => string.Equals(tree.TreeFilePath, changePath, StringComparison.OrdinalIgnoreCase));
            });

            return result;
        }

        private void RunReloadIfCurrentWatcherIsSender(object sender, string filePath, bool checkIsSupported = true)
        {
            // Events from a replaced watcher are dropped, since the old instance is only disabled
            // when the folder changes.
            if (sender != _fileSystemWatcher) return;

            // Changed events pass false here because NewTreeChanged has already checked the
            // extension.
            if (!checkIsSupported || IsSupported(filePath))
            {
                Reload();
            }
        }

        /// <summary>
        /// Fires if the folder was updated
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Settings.ProjectFolder))
            {
                // The comparison keeps this handler from re-applying a path that already matches,
                // since FolderBrowser_PropertyChanged writes the setting back.
                if (FolderBrowser.SelectedPath != Settings.Default.ProjectFolder)
                {
                    FolderBrowser.SelectedPath = Settings.Default.ProjectFolder;
                    Reload();
                }

                //notify subscribers attentively
                WorkItem.EventTopics["ProgramSettingsChanged"]
                    .Fire(this, new EventArgs<SettingsChanged>(SettingsChanged.ProjectFolder), WorkItem, PublicationScope.Global);
            }
        }

        private void FolderBrowser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FolderBrowser.SelectedPath))
            {
                // The new watcher is built and enabled before the old one is touched, so a folder
                // that cannot be watched leaves the previous watcher running.
                FileSystemWatcher newFileSystemWatcher;
                try
                {
                    newFileSystemWatcher = CreateFileSystemWatcher(FolderBrowser.SelectedPath);
                    newFileSystemWatcher.EnableRaisingEvents = true;
                }
                catch (FileNotFoundException exc) // unsuccessfully selected directory
                {
                    // Starts as allowed, so a failed permission check falls back to the
                    // exception's own message rather than the access-rights warning.
                    var isAllowed = true;
                    try
                    {
                        isAllowed = FileUtils.HasPermissionOnFile(FolderBrowser.SelectedPath, FileSystemRights.Read);
                    }
                    catch
                    {
                        // ignored
                    }

                    if (!isAllowed)
                    {
                        ShowUnauthorizedAccessErrorMessage();
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(exc.Message, GlobalStrings.TreeDashboardWindowTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }

                    // After the warning the exception goes back to whoever set SelectedPath, and
                    // the setting and watcher stay on the previous folder.
                    throw;
                }

                if (_fileSystemWatcher != null)
                {
                    _fileSystemWatcher.EnableRaisingEvents = false;
                }

                _fileSystemWatcher = newFileSystemWatcher;

                Settings.Default.ProjectFolder = FolderBrowser.SelectedPath;

                // Inactive panels skip the scan; OnActivated reloads when the panel is shown.
                if (IsActive)
                {
                    Reload();
                }

                _fileSystemWatcher.Path = FolderBrowser.SelectedPath;
            }
        }

        /// <summary>
        /// Scan the project folder for .ftm files and add their details to the shortlist
        /// </summary>
        protected override async Task PopulateTrees(CancellationToken cancellationToken)
        {
            // A missing folder returns with nothing added.
            if (!Directory.Exists(FolderBrowser.SelectedPath)) return;

            // Computed once per scan and passed to every AddTree call, so all files are compared
            // against the same original TreeVault path.
            var treeVaultOnFlagOnlyForOriginalTree = TryGetExistingOriginalTvTreePath(out var originalTvTreePath);

            try
            {
                // to guaranty that all children trees will be added we wait next embracing task 
                // and to get exception from sub-task we'll wait it explicitly
                var addTreeSubTasks = Directory.EnumerateFiles(FolderBrowser.SelectedPath, FileSearchMask)
                .Where(IsSupported)
                .Select(item =>
                {
                    // The Select is lazy, so these tasks start only when Task.WhenAll enumerates
                    // it; a cancellation here stops further tasks, and an
                    // UnauthorizedAccessException from EnumerateFiles surfaces at that point,
                    // inside the try.
                    cancellationToken.ThrowIfCancellationRequested();
                    return Task.Run(async () =>
                     {
                        cancellationToken.ThrowIfCancellationRequested();
                         var treeInfo = await new ProviderDB().LoadDtoFamilyTree(item, cancellationToken);
                         if (treeInfo == null)
                             //somewhere show messagebox in case of exception
                             return;

                        cancellationToken.ThrowIfCancellationRequested();
                         await AddTree(treeInfo, treeVaultOnFlagOnlyForOriginalTree, originalTvTreePath, cancellationToken);
                     }, cancellationToken);
                });
                cancellationToken.ThrowIfCancellationRequested();
                // Waits until every load has finished or the token is cancelled, whichever comes
                // first; WhenAny returns the finished task without rethrowing its exception.
                await Task.WhenAny(Task.WhenAll(addTreeSubTasks), Task.Delay(Timeout.Infinite, cancellationToken));
            }
            catch (UnauthorizedAccessException)
            {
                ShowUnauthorizedAccessErrorMessage();
            }
        }

        private static void ShowUnauthorizedAccessErrorMessage()
        {
            System.Windows.Forms.MessageBox.Show(string.Format(GlobalStrings.YouDoNotHaveRightsDirectory), GlobalStrings.TreeDashboardWindowTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        protected override ObservableCollection<TreeFilterViewModel> InitializeFilterCollection()
        {
            return new ObservableCollection<TreeFilterViewModel>
            {
                new TreeFilterViewModel(TreeFilters.All),
                new TreeFilterViewModel(TreeFilters.Ftm),
                new TreeFilterViewModel(TreeFilters.Gedcom),
                new TreeFilterViewModel(TreeFilters.AncestryLinked),
                new TreeFilterViewModel(TreeFilters.TreeVaultLinked),
                new TreeFilterViewModel(TreeFilters.Backups),
            };
        }

        /// <summary>
        /// Sets the <see cref="ICollectionView"/> GroupDescriptions, the <see cref="Trees"/> items can be sorted by Filters and
        /// <see cref="GroupDescription"/>.
        /// </summary>
        /// <param name="view">The view of the source collection.</param>
        protected override void UpdateGrouping(System.ComponentModel.ICollectionView view)
        {
            view.GroupDescriptions.Add(new PropertyGroupDescription("GroupingLabel"));
        }

        /// <summary>
        /// Reload runs before the base activation, so every return to this panel rescans the folder
        /// even though the watcher is running.
        /// </summary>
        public override void OnActivated()
        {
            Reload();
            base.OnActivated();
        }
    }
}
