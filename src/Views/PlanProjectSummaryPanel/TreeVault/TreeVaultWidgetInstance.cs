using System;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using FTM.Connectivity;
using FTM.Data;
using FTM.Shared.TreeVault;
using FTM.UI.Common.Services;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Sync.SMK;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.TreeVault
{
    /// <summary>
    /// Puts the summary's cloud widget view model where PlanProjectTreeVaultPanel reads it: the item
    /// TreeVaultWidgetViewModel_Instance of the work item the module's panels are made under.
    /// </summary>
    public static class TreeVaultWidgetInstance
    {
        public const string Key = "TreeVaultWidgetViewModel_Instance";

        /// <summary>Adds the view model (it follows the open tree and the cloud services) where WPF exists: the widget is a WPF view.</summary>
        public static void AddTo(WorkItem workItem)
        {
            if (Type.GetType("System.Windows.Visibility, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null)
            {
                Add(workItem);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Add(WorkItem workItem)
        {
            var services = workItem.Services;
            var model = new TreeVaultWidgetViewModel(
                services.Get<ICloudSyncService>(),
                services.Get<ICloudSyncManagementService>(),
                services.Get<ISmkCloudTreeUploadService>(),
                services.Get<IConnectionManager>() as ConnectionManager,
                services.Get<IExistenceOriginalFileWatcher>(),
                services.Get<ITreeVaultSharingService>(),
                workItem,
                true);
            model.Dispatcher = Dispatcher.CurrentDispatcher;
            model.DataManager = services.Get<IDataService>() as DataManager;
            workItem.Items.Add(model, Key);
        }
    }
}
