/*
 * Adapts one failed-media model for a list row. The text columns pass through or format the
 * model's values. IsSelected is the row's own check state and raises PropertyChanged, so bound
 * check boxes follow changes made in code, such as the space-key toggle. No other property raises
 * notifications.
 */
using System.ComponentModel;
using FTM.Shared;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Models;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.ViewModels
{
    public class ProblematicMediaViewModel : INotifyPropertyChanged
    {
        private const string DateTimeFormat = "g";
        private const ushort PathMaxLenght = 55;

        private bool isSelected;

        public ProblematicMediaModel Model { get; private set; }

        public ProblematicMediaViewModel(ProblematicMediaModel model)
        {
            Model = model;
        }

        public string MediaName
        {
            get
            {
                return Model.MediaName;
            }
        }

        public string Path
        {
            get
            {
                return Model.Path;
            }
        }

        public string ShortPath
        {
            get
            {
                // Passes 55 as the length limit to FileUtils.GetShortenedPath. Path still returns
                // the full value.
                return FileUtils.GetShortenedPath(Model.Path, PathMaxLenght);
            }
        }
        public string Error
        {
            get
            {
                return Model.Error;
            }
        }

        public string State
        {
            get
            {
                return Model.State;
            }
        }

        public string Attempt
        {
            get
            {
                return Model.Attempt.ToString();
            }
        }

        public string LastAttemptDate
        {
            get
            {
                // "g" formats with the current culture's short date and short time, without
                // seconds.
                return Model.LastAttemptDate.ToString(DateTimeFormat);
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // Raised on every set, even when the value does not change.
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
