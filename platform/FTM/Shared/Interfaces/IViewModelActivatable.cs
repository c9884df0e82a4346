namespace FTM.Shared.Interfaces
{
    /// <summary>A view model told when its view is shown and when it is put away.</summary>
    public interface IViewModelActivatable
    {
        void OnActivated();

        void OnDeactivated();
    }
}
