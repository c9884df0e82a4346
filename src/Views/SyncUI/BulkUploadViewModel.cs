/*
 * Holds the state that a bulk upload progress window binds to: the heading texts, two levels of
 * progress (an overall step count and the current sync step count, each with a description), and
 * the cancel and help commands. Every property setter goes through SetField, which raises a change
 * notification only when the value actually differs. A cancel action comes from the four-argument
 * constructor or from CancelAction, is wrapped in a RelayCommand, and is exposed through
 * CancelCommand only while IsCancelEnabled is true. Help opens a fixed topic in the application's
 * help file.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Extra.Sync;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    internal class BulkUploadViewModel : ViewModelBase, IProgressSyncViewModel
    {
        /// <summary>
        /// Topic path inside the help file, passed together with HelpNavigator.Topic so the viewer
        /// opens this page directly.
        /// </summary>
        private const string HelpTopic = "z_CS_Help\\Upload_To_Ancestry.htm";

        private string _topText;
        private string _ancestryMemberTree;
        private string _familyTreeMaker;

        //fields
        private string _totalProgressStepDescription;
        /// <summary>
        /// Overall progress position, paired with _totalStepCount as the outer bar's value and
        /// maximum.
        /// </summary>
        private int _currentTotalStep;
        private int _totalStepCount;
        private string _stepDescription;
        /// <summary>
        /// Progress within the current sync step, paired with _stepCount.
        /// </summary>
        private int _currentStep;
        private int _stepCount;
        /// <summary>
        /// Kept so the CancelAction getter returns the same action that the current cancel command
        /// wraps.
        /// </summary>
        private Action _onCancelAction;
        private ICommand _cancelCommand;
        private ICommand _helpCommand;
        /// <summary>
        /// Stays false after the parameterless constructor, so CancelCommand reads as null until
        /// IsCancelEnabled is set.
        /// </summary>
        private bool _cancelEnabled;
        /// <summary>
        /// Lets the view show progress without a known count while the step total is not yet known.
        /// </summary>
        private bool _isStepCountUnknow;

        //constructors
        public BulkUploadViewModel()
        {
            // The four-argument constructor chains here through this(), so every instance gets a
            // help command.
            _helpCommand = new RelayCommand(Help);
        }

        public BulkUploadViewModel(string topText,
                                   string ancestryMemberTree,
                                   string familyTreeMaker,
                                   Action onCancelAction) : this()
        {
            _topText = topText;
            _ancestryMemberTree = ancestryMemberTree;
            _familyTreeMaker = familyTreeMaker;
            _onCancelAction = onCancelAction;
            // Assigned directly rather than through CancelCommand, so no change notification fires
            // during construction.
            _cancelCommand = new RelayCommand(onCancelAction);
            _cancelEnabled = true;
        }

        //properties
        public string TopText
        {
            get
            {
                return _topText;
            }
            set
            {
                SetField(ref _topText,
                         value,
                         nameof(TopText));
            }
        }

        public string AncestryMemberTree
        {
            get
            {
                return _ancestryMemberTree;
            }
            set
            {
                SetField(ref _ancestryMemberTree,
                         value,
                         nameof(AncestryMemberTree));
            }
        }

        public string FamilyTreeMaker
        {
            get
            {
                return _familyTreeMaker;
            }
            set
            {
                SetField(ref _familyTreeMaker,
                         value,
                         nameof(FamilyTreeMaker));
            }
        }

        /// <summary>
        /// Current progress bar step. 
        /// </summary>
        public int CurrentTotalStep
        {
            get
            {
                return _currentTotalStep;
            }
            set
            {
                SetField(ref _currentTotalStep,
                         value,
                         nameof(CurrentTotalStep));
            }
        }

        /// <summary>
        /// Total amount of steps. 
        /// </summary>
        public int TotalStepCount
        {
            get
            {
                return _totalStepCount;
            }
            set
            {
                SetField(ref _totalStepCount,
                         value,
                         nameof(TotalStepCount));
            }
        }

        /// <summary>
        /// Description of the current progress bar step.
        /// </summary>
        public string TotalProgressStepDescription
        {
            get
            {
                return _totalProgressStepDescription;
            }
            set
            {
                SetField(ref _totalProgressStepDescription,
                         value,
                         nameof(TotalProgressStepDescription));
            }
        }

        /// <summary>
        /// Description of the current sync step.
        /// </summary>
        public string StepDescription
        {
            get
            {
                return _stepDescription;
            }
            set
            {
                SetField(ref _stepDescription,
                         value,
                         nameof(StepDescription));
            }
        }

        /// <summary>
        /// Current sync step. 
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                SetField(ref _currentStep,
                         value,
                         nameof(CurrentStep));
            }
        }

        /// <summary>
        /// Amount of sync step(s).
        /// </summary>
        public int StepCount
        {
            get
            {
                return _stepCount;
            }
            set
            {
                SetField(ref _stepCount, 
                         value, 
                         nameof(StepCount));
            }
        }
        
        /// <summary>
        /// Define the cancel process action. 
        /// </summary>
        public Action CancelAction
        {
            get => _onCancelAction;
            set
            {
                SetField(ref _onCancelAction,
                         value,
                         nameof(CancelAction));
                // A new RelayCommand is built on every set, even when SetField found the action
                // unchanged, and the private setter then notifies bindings if the command object
                // differs.
                CancelCommand = new RelayCommand(_onCancelAction);
            }
        }

        /// <summary>
        /// Command associated with the Cancel process button.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Returning null while cancelling is disabled gives a bound button no command at
                // all, rather than one that reports it cannot execute.
                return !_cancelEnabled ? null : _cancelCommand;
            }
            private set
            {
                SetField(ref _cancelCommand,
                         value,
                         nameof(CancelCommand));
            }
        }

        public ICommand HelpCommand
        {
            get { return _helpCommand; }
        }

        public bool IsCancelEnabled
        {
            get { return _cancelEnabled; }
            set
            {
                SetField(ref _cancelEnabled,
                         value,
                         nameof(IsCancelEnabled));
                // CancelCommand has no field of its own that changes here, so its notification is
                // raised by hand to make bindings re-read it and pick up either the command or
                // null.
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        public bool IsStepCountUnknow
        {
            get { return _isStepCountUnknow; }
            set
            {
                SetField(ref _isStepCountUnknow,
                         value,
                         nameof(IsStepCountUnknow));
            }
        }

        //methods
        protected bool SetField<T>(ref T field,
                                   T value,
                                   [CallerMemberName] string propertyName = null)
        {
            var hasChanged = false;

            // Uses the type's default comparer. For example, setting CurrentStep from 3 to 3
            // raises nothing and returns false, while setting it from 3 to 4 stores 4, raises a
            // change for "CurrentStep" and returns true.
            if (!EqualityComparer<T>.Default.Equals(field,
                                                    value))
            {
                field = value;

                RaisePropertyChanged(propertyName);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Then method to show the help page
        /// </summary>
        public void Help()
        {
            // Utils.GetHelpFilePath supplies the help file's location, and HelpTopic selects the
            // page inside it.
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(),
                                 HelpNavigator.Topic,
                                 HelpTopic);
        }
    }
}
