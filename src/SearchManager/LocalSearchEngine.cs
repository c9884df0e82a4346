using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FTM.Shared;
using FTM.UI.PlanModule.SearchManager.DbInfoReader;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using Utils = FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel.Utils;

namespace FTM.UI.PlanModule.SearchManager
{
    /// <summary>
    /// Lists the trees on this computer that the dashboard lists: the recent trees and the tree files in
    /// the trees folder, each named by its file name as the dashboard's local list names it.
    /// </summary>
    class LocalSearchEngine : SearchEngineBaseGeneric<string>
    {
        protected override string GetTreeName(string treeInfo)
        {
            return Path.GetFileNameWithoutExtension(treeInfo);
        }

        protected override IEnumerable<string> GetTrees(CancellationToken cancellationToken)
        {
            var folder = Settings.Default.ProjectFolder;
            var folderFiles = Directory.Exists(folder) ? Directory.EnumerateFiles(folder) : Enumerable.Empty<string>();
            return Settings.Default.MRU.Select(item => item.Filename).Where(File.Exists).Concat(folderFiles)
                .Where(file => Utils.LocalSupportedExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                .Distinct(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The model the dashboard's local list reads from the file; null when the file cannot be read.</summary>
        protected override ITreeInfoModelBase MakeDtoModel(string treeInfo, CancellationToken cancellationToken)
        {
            return new ProviderDB().LoadDtoFamilyTree(treeInfo, cancellationToken).Result;
        }
    }
}
