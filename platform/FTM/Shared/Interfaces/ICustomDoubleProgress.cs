using System;

namespace FTM.Shared.Interfaces
{
    /// <summary>The two bars of a progress dialog: the whole job (TotalProgress*) and its current step; Report sets the step's value.</summary>
    public interface ICustomDoubleProgress : IProgress<double>
    {
        string HeaderText { get; set; }

        string ProgressText { get; set; }

        double ProgressValue { get; set; }

        double ProgressMax { get; set; }

        bool IsProgressIndeterminate { get; set; }

        double TotalProgressValue { get; set; }

        double TotalProgressMax { get; set; }
    }
}
