/*
 * Carries a collection-change kind and the media items it concerns. DialogModel raises it with
 * Reset and the whole failed-media list, which can be null.
 */
using System;
using System.Collections.Generic;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Models;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.EventsArgs
{
    public class ItemsEventArgs : System.EventArgs
    {
        public System.Collections.Specialized.NotifyCollectionChangedAction Action { get; private set; }
        public IReadOnlyList<ProblematicMediaModel> Items { get; private set; }

        public ItemsEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction action, List<ProblematicMediaModel> models)
        {
            Action = action;
            Items = models;
        }
    }
}
