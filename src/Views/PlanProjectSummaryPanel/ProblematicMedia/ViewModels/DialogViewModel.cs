/*
 * Shows the model's failed media as checkable rows and retries the checked ones. A Reset from the
 * model replaces Items and raises a change notice. OK sends the checked rows' models to
 * ApplyChanges and then closes through ActionCloseWindow, which the window supplies; Cancel only
 * closes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.EventsArgs;
using FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Models;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.ViewModels
{
    public class DialogViewModel : INotifyPropertyChanged
    {
        private DialogModel _model;

        internal Action ActionCloseWindow { get; set; }

        public DialogViewModel(DialogModel model)
        {
            _model = model;
            _model.ItemsChanged += OnItemsChanged;
            // The model raises ItemsChanged directly inside LoadMedia. Subscribing first is what
            // delivers the initial list during construction.
            _model.LoadMedia();
        }

        public ProblematicMediaViewModel SelectedItem { get; set; }

        public ObservableCollection<ProblematicMediaViewModel> Items { get; set; }

        public ICommand OkCommand
        {
            get
            {
                return new RelayCommand(OnOk);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(OnCloseWindow);
            }
        }

        public ICommand ClickSpaceCommand
        {
            get
            {
                // Flips the selected row's check state. With no row selected, nothing changes.
                return new RelayCommand(OnKeySpaceClick);
            }
        }

        private void OnItemsChanged(object sender, ItemsEventArgs e)
        {
            if (System.Collections.Specialized.NotifyCollectionChangedAction.Reset == e.Action)
            {
                // A null item list becomes an empty collection, so Items is non-null after any
                // Reset. Other actions are ignored.
                Items = new ObservableCollection<ProblematicMediaViewModel>(e.Items?.Select(x => {
                    return new ProblematicMediaViewModel(x);                
                }) ?? Enumerable.Empty<ProblematicMediaViewModel>());
                OnPropertyChanged("Items");
            }
        }

        private void OnKeySpaceClick()
        {
            if (SelectedItem == null)
                return;

            SelectedItem.IsSelected = !SelectedItem.IsSelected;
        }

        private void OnOk()
        {
            // Only checked rows are passed on. With none checked, ApplyChanges matches no failed
            // entries, and the window still closes.
            _model.ApplyChanges(Items.Where(x => x.IsSelected).Select(y => y.Model));
            OnCloseWindow();        
        }

        private void OnCloseWindow()
        {
            // Until SetViewModel supplies the close action, closing does nothing.
            ActionCloseWindow?.Invoke();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
