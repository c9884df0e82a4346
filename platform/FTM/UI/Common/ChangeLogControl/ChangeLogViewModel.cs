using System;
using System.Collections.ObjectModel;
using ICommand = System.Windows.Input.ICommand;
using FTM.Shared.Commands;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.ChangeLogControl
{
    /// <summary>The record a change log entry asks to show: its kind and its ID (null when it has none).</summary>
    public class RevealRecordEventArgs : EventArgs
    {
        public RevealRecordEventArgs(CommandOwner owner, int? itemId)
        {
            Owner = owner;
            ItemId = itemId;
        }

        public CommandOwner Owner { get; }

        public int? ItemId { get; }
    }

    /// <summary>
    /// The change log of the open tree: the changes its file keeps (read again each time its
    /// CommandManager's undo list changes), newest first, each of which can reveal the record it changed.
    /// </summary>
    public class ChangeLogViewModel
    {
        private IDataService _data;
        private CommandManager _commands;

        /// <summary>Takes the tree that is already open, if any, from the WorkItem's services.</summary>
        public ChangeLogViewModel(WorkItem workItem)
        {
            RevealCommand = new RevealRecordCommand(this);
            if (workItem.Services.Get<IDataService>() != null)
            {
                OnDatabaseOpened(workItem.Services.Get<IDataService>(), workItem.Services.Get<CommandManager>());
            }
        }

        public event EventHandler<RevealRecordEventArgs> RevealRecord;

        /// <summary>The changes shown, newest first.</summary>
        public ObservableCollection<Command> Entries { get; } = new ObservableCollection<Command>();

        /// <summary>Reveals the record of the entry given as parameter.</summary>
        public ICommand RevealCommand { get; }

        /// <summary>Follows the tree just opened; the entries are read from it on the next Refresh.</summary>
        public void OnDatabaseOpened(IDataService data, CommandManager commands)
        {
            Detach();
            _data = data;
            _commands = commands;
            if (_commands != null)
            {
                _commands.Changed += Commands_Changed;
            }
        }

        public void OnDatabaseClosed()
        {
            Detach();
            Refresh(true);
        }

        /// <summary>Empties the list, and unless clearOnly fills it again from the tree file.</summary>
        public void Refresh(bool clearOnly)
        {
            Entries.Clear();
            if (clearOnly || _data == null)
            {
                return;
            }

            foreach (Command command in ((FTM.Data.DataManager)_data).Changes)
            {
                Entries.Add(command);
            }
        }

        /// <summary>Tells the view to ask again which entries can be revealed.</summary>
        public void UpdateCommands()
        {
            ((RevealRecordCommand)RevealCommand).RaiseCanExecuteChanged();
        }

        private void Detach()
        {
            if (_commands != null)
            {
                _commands.Changed -= Commands_Changed;
            }

            _commands = null;
            _data = null;
        }

        private void Commands_Changed(object sender, EventArgs e)
        {
            Refresh(false);
        }

        // Reveals a change of a known kind of record while its tree is open.
        private class RevealRecordCommand : ICommand
        {
            private readonly ChangeLogViewModel _model;

            public RevealRecordCommand(ChangeLogViewModel model)
            {
                _model = model;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return _model._data != null && parameter is Command command && command.Owner != CommandOwner.NoOwner;
            }

            public void Execute(object parameter)
            {
                if (CanExecute(parameter))
                {
                    var command = (Command)parameter;
                    _model.RevealRecord?.Invoke(_model, new RevealRecordEventArgs(command.Owner, command.ItemId));
                }
            }

            public void RaiseCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
