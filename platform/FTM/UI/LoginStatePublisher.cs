using System;
using FTM.Shared;
using FTM.UI.Extra;
using Microsoft.Practices.CompositeUI.EventBroker;
using WebServiceProxies;
using WebServiceProxies.FamilySearch;

namespace FTM.UI
{
    /// <summary>Tells the program when the user signs in to or out of one of the two online accounts: which one, then the new state.</summary>
    public class LoginStatePublisher : IDisposable
    {
        public LoginStatePublisher()
        {
            FTMSecurity.LoginChanged += OnOnlineTreesLoginChanged;
            FamilySearchSecurity.LoginChanged += OnFamilySearchLoginChanged;
        }

        [EventPublication("ControlLogin_SearchService", PublicationScope.Global)]
        public event EventHandler<EventArgs<SearchService>> ControlLoginSearchService;

        [EventPublication("UserLoggedIn", PublicationScope.Global)]
        public event EventHandler<EventArgs<bool>> UserLoggedIn;

        [EventPublication("UserLoggedInFS", PublicationScope.Global)]
        public event EventHandler<EventArgs<bool>> UserLoggedInFS;

        public void Dispose()
        {
            FTMSecurity.LoginChanged -= OnOnlineTreesLoginChanged;
            FamilySearchSecurity.LoginChanged -= OnFamilySearchLoginChanged;
        }

        private void OnOnlineTreesLoginChanged(object sender, EventArgs e)
        {
            Publish(SearchService.Ancestry, FTMSecurity.IsLoggedIn);
        }

        private void OnFamilySearchLoginChanged(object sender, EventArgs e)
        {
            Publish(SearchService.FamilySearch, FamilySearchSecurity.IsLoggedIn);
            UserLoggedInFS?.Invoke(this, new EventArgs<bool>(FamilySearchSecurity.IsLoggedIn));
        }

        private void Publish(SearchService service, bool loggedIn)
        {
            ControlLoginSearchService?.Invoke(this, new EventArgs<SearchService>(service));
            UserLoggedIn?.Invoke(this, new EventArgs<bool>(loggedIn));
        }
    }
}
