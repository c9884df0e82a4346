namespace FTM.Shared.Interfaces
{
    /// <summary>A view model that is busy while it loads; it raises PropertyChanged("IsBusy") when that changes.</summary>
    public interface IHasBusyState
    {
        bool IsBusy { get; }
    }
}
