/*
 * Holds one history entry, a header, text and date, set in the constructor and read-only from
 * outside the class.
 */
using System;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class HistoryItem
    {
        public HistoryItem(string header, string text, DateTime date)
        {
            Header = header;
            Text = text;
            Date = date;
        }
        public string Header { get; private set; }
        public string Text { get; private set; }
        public DateTime Date { get; private set; }
    }
}
