using System;
using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>
    /// A step of a long process: its text, with the records it has and how its bar looks (an import), or
    /// with its bar's value and range (a sync entity's step restarted), or only the bar's new value.
    /// </summary>
    public class ProcessEventArgs : EventArgs
    {
        public ProcessEventArgs(string processText, int totalCount = 0, ProgressBarStyle progressStyle = ProgressBarStyle.Blocks)
        {
            ProcessText = processText;
            TotalCount = totalCount;
            ProgressStyle = progressStyle;
        }

        public ProcessEventArgs(string processText, int value, int maxValue)
        {
            ProcessText = processText;
            Value = value;
            MaxValue = maxValue;
        }

        public ProcessEventArgs(int value)
        {
            Value = value;
        }

        public string ProcessText { get; }

        public int TotalCount { get; }

        public ProgressBarStyle ProgressStyle { get; }

        public int Value { get; }

        public int MaxValue { get; }
    }
}
