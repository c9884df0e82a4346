using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.Views
{
	/// <summary>
	/// Shows one type of tree filter
	/// </summary>
	public class TreeFilterViewModel : ViewModelBase
	{
		/// <summary>
		/// Gets filter that is shown
		/// </summary>
		public TreeFilters Filter { get; }

		/// <summary>
		/// Gets the title of that filter
		/// </summary>
		public string Title
        {
			get
            {
                // Looks up a localized title by the key TreeFilters_ plus the enum name; the raw
                // enum name is used if the resource is missing.
                return GlobalStrings.ResourceManager.GetString($"TreeFilters_{Filter.ToString()}") ?? Filter.ToString();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TreeFilterViewModel(TreeFilters filter)
		{
			Filter = filter;
		}
	}
}
