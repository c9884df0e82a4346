/*
 * Loads the sync manager's failed media and fills in each item's caption and file name from the
 * media manager. It publishes the list through ItemsChanged. When asked to retry, it passes the
 * sync manager the failed entries whose IDs match the chosen models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared.Interfaces;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.EventsArgs;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Models
{
    public class DialogModel
    {
        private FTM.Data.MediaManager _mediaManager;
        private FTM.Sync.Composite.SyncManager _syncManager;

        public event EventHandler<ItemsEventArgs> ItemsChanged;

        public DialogModel(FTM.Data.MediaManager mediaManager, FTM.Sync.Composite.SyncManager syncManager)
        {
            _mediaManager = mediaManager;
            _syncManager = syncManager;
        }

        public void LoadMedia()
        {
            // Null entries are dropped. If GetFailedMedia returns null, the list stays null and is
            // sent as null. An item with no matching media keeps a null name and path.
            var items = _syncManager.GetFailedMedia()?.Where(x => x != null).Select(x => {
                var item = new ProblematicMediaModel(x);
                var media = _mediaManager.Get((MediaID)(int)item.ID);
                if (media != null)
                {
                    item.MediaName = media.Caption;
                    item.Path = media.Filename;
                }
                return item;
            }).ToList();
            ItemsChanged.Invoke(this, new ItemsEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset, items));
        }

        public void ApplyChanges(IEnumerable<ProblematicMediaModel> models)
        {
            // Matches against a fresh GetFailedMedia call, not the loaded items. A model whose ID
            // is no longer in that list is skipped.
            var media = _syncManager.GetFailedMedia().Where(x => models.Any(y => y.ID.Equals(x.Id))).ToList();            
            _syncManager.RetryMediaItems(media);
        }
    }
}
