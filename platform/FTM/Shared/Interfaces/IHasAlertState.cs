namespace FTM.Shared.Interfaces
{
    /// <summary>A view model that can ask for the user's attention; it raises PropertyChanged("HasAlert") when that changes.</summary>
    public interface IHasAlertState
    {
        bool HasAlert { get; }

        /// <summary>Raises PropertyChanged("HasAlert") so that whoever shows the alert reads it again.</summary>
        void RiseHasAlertChanged();
    }
}
