using System.Threading.Tasks;

namespace FTM.UI.PlanModule.Services
{
    /// <summary>Marks the people of the open tree that the user's DNA tests are linked to.</summary>
    public interface IDnaMatchService
    {
        /// <summary>Adds the ID of each DNA test to the person of the open tree it is linked to.</summary>
        Task GetDnaKits();
    }
}
