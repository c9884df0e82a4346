namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.FamilySearchPanel
{
    /// <summary>The new-tree panel's FamilySearch option (the host of the FamilySearch download view).</summary>
    public interface IFamilySearchPanel : INewProjectPanel
    {
    }
}
