/*
 * Holds where a tree was last saved, as a machine name and local file path, and builds FullName:
 * the machine name followed by a false marker before each decoded path segment. LocalFilePresent
 * tells whether that file exists on the current machine.
 */
using FTM.Shared;
using FTM.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public class CloudPathViewModel : ViewModelBase
    {
        object[] _fullName;
        string _lastMachine;
        string _lastFileLocationPath;

        public CloudPathViewModel( string lastMachine, string lastFileLocationUri )
        {
            SetFullName( lastMachine, lastFileLocationUri );
        }

        private void SetFullName( string lastMachine, string lastFileLocationUri )
        {
            _lastMachine = lastMachine;
            // The location must be an absolute URI; this runs before GetUriParts and is not
            // guarded, so a relative or malformed value makes the constructor throw.
            _lastFileLocationPath = new Uri( lastFileLocationUri, UriKind.Absolute ).LocalPath;
            var adornedPath = new List<object>
                                    {
                                          lastMachine
                                    };

            foreach ( var part in GetUriParts( lastFileLocationUri ) )
            {
                adornedPath.Add( false );
                adornedPath.Add( part );
            }

            FullName = adornedPath.ToArray();
        }

        static IEnumerable<string> GetUriParts( string uri )
        {
            try
            {
                // Decoding is deferred, so it runs in the caller's loop outside this try; it also
                // turns plus signs into spaces, and trimming slashes empties the root segment,
                // which is then dropped.
                return new Uri( uri, UriKind.Absolute )
                            .Segments
                            .Where( x => x != null )
                            .Select( x => HttpUtility.UrlDecode( x ).Trim( '/' ) )
                            .Where( x => !string.IsNullOrEmpty( x ) );
            }
            catch
            {
                return new[] { uri };
            }
        }

        public object[] FullName
        {
            get { return _fullName; }
            set
            {
                _fullName = value;
                RaisePropertyChanged( "FullName" );
            }
        }

        public string LastMachine => _lastMachine;

        public string LastFileLocationPath => _lastFileLocationPath;

        public bool LocalFilePresent
        {
            get
            {
                try
                {
                    // The machine name comparison is case-sensitive, and any exception from the
                    // check counts as the file being absent.
                    return MyContext.Current.MachineName == LastMachine && File.Exists( LastFileLocationPath );
                }
                catch ( Exception )
                {
                    return false;
                }
            }
        }

        public string SourceString => _lastFileLocationPath;
    }
}
