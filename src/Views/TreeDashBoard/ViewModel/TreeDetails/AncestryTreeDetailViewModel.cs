/*
 * Detail view model for a tree held on Ancestry, plus a string wrapper that sorts with numeric
 * awareness. The constructor puts the people and media counts into a statistic object and builds
 * the Ancestry info panel. It also relays the panel's RequestOpenLinked change as its own, so
 * bindings on this object learn when the user asks to open the linked tree.
 */
using System.ComponentModel;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo;
using FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeStatistic;
using FTM.Shared;


namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeDetails
{
    /// <summary>
    /// Wraps a string so that comparisons go through StringsNumericComparer.NumericCompare.
    /// TreeNameNumeric hands one out for sorting by name.
    /// </summary>
    public struct NumericSortedString : System.IComparable
    {
        public string Str { get; set; }

        public int CompareTo(object obj)
        {
	        NumericSortedString other;
			// Anything that is not a NumericSortedString, including null, throws ArgumentException
			// instead of being compared.
			if(obj is NumericSortedString)
			{
				other = (NumericSortedString)obj;
			}
			else
			{
				throw new System.ArgumentException();
			}

			return Shared.Helpers.StringsNumericComparer.NumericCompare(this.Str, other.Str);
        }
    }

    public  class AncestryTreeDetailViewModel : TreeDetailsViewModelBase
    {
        private readonly IAncestryTreeInfoModel _modelBase;
        public AncestryTreeDetailViewModel(IAncestryTreeInfoModel modelBase) : base(modelBase)
        {
            _modelBase = modelBase;

            TreeStatistic = new AncestrtyTreeStatistic
            {
                PeopleInTree = modelBase.PeopleCount,
                MediasInTree = modelBase.MediaCount
            };
           TreeInfo = new AncestryTreeInfo(modelBase);
           TreeInfo.PropertyChanged += TreeInfoOnPropertyChanged;
        }

        private void TreeInfoOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "RequestOpenLinked")
            {
                RaisePropertyChanged("RequestOpenLinked"); 
            }
        }

        public bool RequestOpenLinked
        {
            get { return ((AncestryTreeInfo)TreeInfo).RequestOpenLinked; }
        }

        public override string GroupingLabel
	    {
	        get { return GlobalStrings.Ancestry.ToUpper(); }
	    }

        public override int GroupingSortNumber
        {
            // Places Ancestry groups after the local groups, which use -1 to 3, and before the
            // tree vault group at 5.
            get { return 4; }
        }

        public long TreeId
        {
            // Gives 0 when no model was passed.
            get { return _modelBase?.TreeId ?? 0; }
        }
    }
}
