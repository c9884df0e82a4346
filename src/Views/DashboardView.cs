/*
 * Hosts a browser-based dashboard page and acts as a bridge between that page's script and the
 * plan presenter. It is marked ComVisible so it can be exposed to COM. Calls from .NET into the
 * page's script are deferred until the current document has finished loading. A loaded flag, which
 * navigation clears and document completion sets, controls a queue of pending actions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using FTM.UI.Common;

namespace FTM.UI.PlanModule.Views
{
    [Microsoft.Practices.CompositeUI.SmartParts.SmartPart]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IDashboardView))]
    [System.ComponentModel.ToolboxItem(false)]
    public class DashboardView : IEBrowserView, IDashboardView
    {
        /// <summary>
        /// Actions waiting for the current document to finish loading. The field is null when
        /// nothing is queued.
        /// </summary>
        private List<Action> _loadCompleteActionQueue;
        private bool _loadCompleted;
        private PlanMainPanelViewPresenter _presenter;

        public DashboardView()
        {
            Browser.ScriptErrorsSuppressed = true;
        }

        void IDashboardView.Browse(string url)
        {
            ((IBrowserView)this).Browse(url);
        }

        void IDashboardView.Options()
        {
            WorkItem.Commands["DashboardOptions"].Execute();
        }

        public new void Login()
        {
            ((IBrowserView)this).Login();
        }

        public new void Logout()
        {
            ((IBrowserView)this).Logout();
        }
        
        public PlanMainPanelViewPresenter Presenter
        {
            set
            {
                _presenter = value;
            }
        }

        /// <summary>
        /// Each presenter-backed query returns null until Presenter has been set.
        /// </summary>
        public string GetLocationByID(int locationID)
        {
            return _presenter?.GetLocationByID(locationID);
        }

        public string GetSubscriptionInfo()
        {
            return _presenter?.GetSubscriptionInfo();
        }

        public string GetTreeList(int maxCount)
        {
            return _presenter?.GetTreeList(maxCount);
        }

        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            LoadCompleted = false;
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            LoadCompleted = true;
            if (Browser?.Document?.Body!= null)
            {
                // Hides the horizontal scrollbar of the loaded page.
                Browser.Document.Body.Style = "overflow-x:hidden";
            }
        }

        public bool LoadCompleted
        {
            get { return _loadCompleted; }
            // Queued actions run only when the flag changes from false to true. The queue is
            // dropped on every set, so starting a new navigation discards actions that had not yet
            // run.
            private set
            {
                bool changed = _loadCompleted != value;
                _loadCompleted = value;

                if (_loadCompleted && changed && _loadCompleteActionQueue != null)
                {
                    foreach (Action action in _loadCompleteActionQueue ) { action(); }
                }
                _loadCompleteActionQueue = null;
            }
        }


        /// <summary>
        /// Runs the action at once if the page is already loaded. Otherwise it waits for the next
        /// completed load, and is lost if another navigation starts first.
        /// </summary>
        public void RunActionWhenLoadCompleted(Action action)
        {
            if (LoadCompleted)
            {
                action();
                return;
            }
            
            if (_loadCompleteActionQueue == null) _loadCompleteActionQueue = new List<Action>();
            _loadCompleteActionQueue.Add(action);
        }

        /// <summary>
        /// Builds a deferred call to a named page script function with one string argument.
        /// </summary>
        private void InvokeJavaScriptMethodWithParameter(string methodName, string parameter)
        {
            Action callJavaScriptMethod = () => 
            {
                Action<string> updateInfo = param =>
                {
                    // Script failures are swallowed, so a missing function or a page without
                    // script just does nothing.
                    try
                    {
                        ((IBrowserView)this).IEBrowser.Document.InvokeScript(methodName, new object[] { param });
                    }
                    catch (Exception)
                    {
                        // ignore 
                    }
                    return;
                };

                // When called from another thread, the call is marshalled to the UI thread without
                // waiting for it.
                if (this.InvokeRequired)
                {
                    BeginInvoke(updateInfo, parameter);
                    return;
                }
                
                updateInfo(parameter);
                return;
            };

            RunActionWhenLoadCompleted(callJavaScriptMethod);
        }

        public void UpdateSubscriptionWithInfo(string info)
        {
            InvokeJavaScriptMethodWithParameter("updateSubscriptionInfo", info);
        }

        public void UpdateTreeListWithInfo(string info)
        {
            InvokeJavaScriptMethodWithParameter("updateTreeList", info);
        }
    }
}
