using System;
using System.Threading.Tasks;
using FTM.Shared.Interfaces;

namespace FTM.UI.Common.DoubleProgressDialog
{
    public enum CustomButtonAlignment
    {
        Left,
        Right
    }

    /// <summary>A progress dialog with two bars, shown while a task runs.</summary>
    public interface ICustomDoubleProgressDialog
    {
        ICustomDoubleProgress Progress { get; }

        string ProgressText { get; set; }

        void AddButton(string text, Action click, CustomButtonAlignment alignment);

        /// <summary>Shows the dialog until the task ends (closeOnEnd closes it then) and gives the task back.</summary>
        Task<bool> ShowDialogAndWaitTask(Task<bool> task, bool closeOnEnd);
    }

    /// <summary>The values of the two bars; Changed tells the dialog (from any thread).</summary>
    public class CustomDoubleProgress : ICustomDoubleProgress
    {
        private string _headerText;
        private string _progressText;
        private double _progressValue;
        private double _progressMax = 100.0;
        private bool _isProgressIndeterminate;
        private double _totalProgressValue;
        private double _totalProgressMax = 1.0;

        public event EventHandler Changed;

        public string HeaderText { get => _headerText; set => Set(ref _headerText, value); }

        public string ProgressText { get => _progressText; set => Set(ref _progressText, value); }

        public double ProgressValue { get => _progressValue; set => Set(ref _progressValue, value); }

        public double ProgressMax { get => _progressMax; set => Set(ref _progressMax, value); }

        public bool IsProgressIndeterminate { get => _isProgressIndeterminate; set => Set(ref _isProgressIndeterminate, value); }

        public double TotalProgressValue { get => _totalProgressValue; set => Set(ref _totalProgressValue, value); }

        public double TotalProgressMax { get => _totalProgressMax; set => Set(ref _totalProgressMax, value); }

        public void Report(double value)
        {
            IsProgressIndeterminate = false;
            ProgressValue = value;
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
