using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.Shared.Interfaces;

namespace FTM.UI.Common.DoubleProgressDialog
{
    /// <summary>
    /// A WPF window with a header, an image, a bold and a plain line, the bar of the whole job and the bar of its
    /// current step with its text, and a row of buttons; it shows the values of its Progress as they change.
    /// </summary>
    public class CustomDoubleProgressDialog : Window, ICustomDoubleProgressDialog
    {
        private readonly CustomDoubleProgress _progress = new CustomDoubleProgress();
        private readonly Image _image = new Image { Width = 48, Height = 48, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock _header = new TextBlock { FontSize = 14, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock _bold2 = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 4, 0) };
        private readonly TextBlock _regular2 = new TextBlock { Margin = new Thickness(0, 8, 0, 0) };
        private readonly TextBlock _totalText = new TextBlock { Margin = new Thickness(0, 8, 0, 2) };
        private readonly ProgressBar _totalBar = new ProgressBar { Height = 16 };
        private readonly TextBlock _stepText = new TextBlock { Margin = new Thickness(0, 8, 0, 2), TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly ProgressBar _stepBar = new ProgressBar { Height = 16 };
        private readonly DockPanel _buttons = new DockPanel { Margin = new Thickness(0, 12, 0, 0), LastChildFill = false };

        public CustomDoubleProgressDialog(string title)
        {
            Title = title;
            Width = 460;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            var texts = new StackPanel();
            texts.Children.Add(_header);
            texts.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { _bold2, _regular2 } });
            texts.Children.Add(_totalText);
            texts.Children.Add(_totalBar);
            texts.Children.Add(_stepText);
            texts.Children.Add(_stepBar);
            texts.Children.Add(_buttons);
            var content = new DockPanel { Margin = new Thickness(16) };
            content.Children.Add(_image);
            content.Children.Add(texts);
            Content = content;
            _progress.Changed += (sender, e) => Dispatcher.BeginInvoke(new Action(ShowProgress));
        }

        private Task<bool> _task;

        public ICustomDoubleProgress Progress => _progress;

        public ImageSource Image { get => _image.Source; set => _image.Source = value; }

        public string HeaderText { get => _progress.HeaderText; set => _progress.HeaderText = value; }

        public string BoldText2 { get => _bold2.Text; set => _bold2.Text = value; }

        public string RegularText2 { get => _regular2.Text; set => _regular2.Text = value; }

        public string TotalProgressText { get => _totalText.Text; set => _totalText.Text = value; }

        public double TotalProgressMax { get => _progress.TotalProgressMax; set => _progress.TotalProgressMax = value; }

        public bool IsTotalProgressIndeterminate { get => _totalBar.IsIndeterminate; set => _totalBar.IsIndeterminate = value; }

        public double ProgressMax { get => _progress.ProgressMax; set => _progress.ProgressMax = value; }

        public bool IsProgressIndeterminate { get => _progress.IsProgressIndeterminate; set => _progress.IsProgressIndeterminate = value; }

        public string ProgressText { get => _progress.ProgressText; set => _progress.ProgressText = value; }

        public void AddButton(string text, Action click, CustomButtonAlignment alignment)
        {
            var button = new Button { Content = text, MinWidth = 80, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(4, 0, 0, 0) };
            button.Click += (sender, e) => click?.Invoke();
            DockPanel.SetDock(button, alignment == CustomButtonAlignment.Left ? Dock.Left : Dock.Right);
            _buttons.Children.Add(button);
        }

        public Task<bool> ShowDialogAndWaitTask(Task<bool> task, bool closeOnEnd)
        {
            // The window stays until the task ends: the caller waits on the task's result.
            _task = task;
            Closing += (sender, e) => e.Cancel = !_task.IsCompleted;
            Loaded += (sender, e) => task.ContinueWith(t =>
            {
                if (closeOnEnd)
                {
                    Dispatcher.BeginInvoke(new Action(Close));
                }
            }, TaskScheduler.Default);
            ShowDialog();
            return task;
        }

        private void ShowProgress()
        {
            _header.Text = _progress.HeaderText;
            _stepText.Text = _progress.ProgressText;
            _totalBar.Maximum = _progress.TotalProgressMax;
            _totalBar.Value = _progress.TotalProgressValue;
            _stepBar.IsIndeterminate = _progress.IsProgressIndeterminate;
            _stepBar.Maximum = _progress.ProgressMax;
            _stepBar.Value = _progress.ProgressValue;
        }
    }
}
