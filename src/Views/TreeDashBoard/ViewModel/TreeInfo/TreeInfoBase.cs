/*
 * Shared base class for the info panels. It holds the tree model and formats the home person's
 * name once, on first read.
 */
using System;
using FTM.Shared.ViewModels;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.TreeDashBoard.ViewModel.TreeInfo
{
    public class TreeInfoBase : ViewModelBase
    { 		
        private readonly Lazy<string> _homePersonName;
        private readonly ITreeInfoModelBase _modelBase;

        public TreeInfoBase(ITreeInfoModelBase modelBase)
        {
            _modelBase = modelBase;
            _homePersonName = new Lazy<string>(ParseName);
        }

        /// <summary>
        /// Any exception from parsing, or from the cast to IFormattableEx, falls back to the raw
        /// PersonHome text. Because the result is cached, later changes to PersonHome are not seen.
        /// </summary>
        private string ParseName()
        {
            try
            {
                return ((IFormattableEx)new NameAuthority().ParseName(_modelBase.PersonHome)).ToString();
            }
            catch
            {
                return _modelBase.PersonHome;
            }
        }

        public string HomePersonName
        {
            get { return _homePersonName.Value; }
        }
    }
}
