/*
 * Lists the sync conflicts between two projects as rows for a dialog, and resolves them either all
 * to one side or through a manual dialog. Setting Conflicts gives the collection to a
 * ConflictManager that is built on first use and at once sets every conflict to ResolveMatchFtm.
 * GetConflictsForDisplay then walks people, repositories, sources and media and turns conflicting
 * fields into three-column ListViewItem rows (category, item, field). ResolveFtm and
 * ResolveAncestry rerun the manager's initialisation with another resolution type.
 * LaunchManualResoveDialog hands the same collection to a SyncConflictResolutionDialog, so any
 * choice already made carries over.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Plan.v2;
using FTM.Shared;
using FTM.Sync;
using FTM.Sync.Composite;
using FTM.Sync.Data;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI.UIElements;
using Microsoft.Practices.SmartClient;
using Microsoft.Practices.SmartClient.Library;
using WebServiceProxies.ServiceProfile;
using Citation = MyFamily.Shared.Citation;
using MyFamily.Shared;
using MyFamily.Shared.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public class AutoResolveConflictsDialogPresenter : Presenter<IAutoResolveConflictsDialog>
    {
        #region Properties
        /// <summary>
        /// Holds the data service once DataManager first resolves it; all entity lookups in this
        /// presenter go through it.
        /// </summary>
        IDataService _dataManager;
        /// <summary>
        /// Holds the manager that owns the conflict collection; AmtProject and FtmProject read this
        /// field directly.
        /// </summary>
        ConflictManager _conflictManager;
        /// <summary>
        /// Builds the ConflictManager on first access from DataManager and reuses it afterwards, so
        /// the collection set through Conflicts stays with one manager.
        /// </summary>
        ConflictManager ConflictMgr
        {
            get
            {
                if (null == _conflictManager)
                {
                    _conflictManager = new ConflictManager(this.DataManager);
                }
                return _conflictManager;
            }
        }

        /// <summary>
        /// Fetches IDataService from the WorkItem's service collection on first use; the true
        /// argument makes CompositeUI require that the service is registered rather than return
        /// null.
        /// </summary>
        IDataService DataManager
        {
            get
            {
                if (null == _dataManager)
                {
                    _dataManager = this.WorkItem.Services.Get<IDataService>(true);
                }
                return _dataManager;
            }
        }

        /// <summary>
        /// Holds the conflicts the dialog shows and resolves. A read before any assignment returns
        /// whatever a fresh ConflictManager holds.
        /// </summary>
        internal ConflictCollection Conflicts
        {
            get 
            {
                return ConflictMgr.Conflicts;
            }
            set 
            {
                ConflictMgr.Conflicts = value;
                // A newly assigned collection is initialised to the FTM side straight away, so it
                // starts out resolved toward FTM until ResolveAncestry or the manual dialog
                // changes it.
                ConflictMgr.InitConflicts(ConflictResolutionType.ResolveMatchFtm);
            }
        }

        /// <summary>
        /// Reads _conflictManager rather than ConflictMgr, so the manager must already exist, for
        /// example after Conflicts has been set, or this dereferences null.
        /// </summary>
        internal Project AmtProject
        {
            get { return _conflictManager.AmtProject; }
        }

        internal Project FtmProject
        {
            get { return _conflictManager.FtmProject; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the rows in a fixed order: all person conflicts first, then repositories, sources
        /// and media. Besides building rows, it also resolves child and relative relationship
        /// conflicts as it goes, so calling it changes the manager's state.
        /// </summary>
        internal IEnumerable<ListViewItem> GetConflictsForDisplay()
        {
            List<ListViewItem> conflictsList = new List<ListViewItem>();

            foreach (var personConflict in this.Conflicts.People)
            {
                var person = DataManager.People.Get(personConflict.Person.Id);
                // The person's display text followed by the lifespan format in parentheses; every
                // person-category row of this person shares it.
                var convWithLifeSpans = person.ToString() + " (" +person.ToString("ls") + ")";
                // Every fact conflict becomes a row labelled with the fact type's label; unlike
                // most fields below, facts are not filtered on PreventOverride.
                foreach (var factConflict in personConflict.Facts)
                {
                    var factType = DataManager.Facts.Get(factConflict.Ftm.Id).Type.Label;
                    ListViewItem item = new ListViewItem(new String[] { GlobalStrings.Person, convWithLifeSpans, factType });
                    conflictsList.Add(item);
                }

                // The is object pattern is a plain non-null test; a picture or FamilySearch id
                // conflict adds one row each.
                if (personConflict.ImageConflict is object)
                {
                    ListViewItem item = new ListViewItem(new String[] { GlobalStrings.Person, convWithLifeSpans, GlobalStrings.Picture});
                    conflictsList.Add(item);
                }

                if (personConflict.FamilySearch is object)
                {
                    ListViewItem item = new ListViewItem(new String[] { GlobalStrings.Person, convWithLifeSpans, GlobalStrings.FamilySearchId });
                    conflictsList.Add(item);
                }

                // Notes are listed only when present and not set to PreventOverride.
                if ((personConflict.Person.Note != null) && (personConflict.Person.Note.ConflictResolution != ConflictResolutionType.PreventOverride))
                {
                    ListViewItem item = new ListViewItem(new String[] { GlobalStrings.Person, convWithLifeSpans, GlobalStrings.Notes });
                    conflictsList.Add(item);
                }

                if ((personConflict.Person.ResearchNote != null) && (personConflict.Person.ResearchNote.ConflictResolution != ConflictResolutionType.PreventOverride))
                {
                    ListViewItem item = new ListViewItem(new String[] { GlobalStrings.Person, convWithLifeSpans, GlobalStrings.ResearchNote });
                    conflictsList.Add(item);
                }

                // we need to see here otherwise non-merged relationship (new towards either parent) goes unnoticed. If we show it, resolving them 
                // to either view resolves both sides towards both ways.
                foreach (var relConflict in personConflict.Relationships)
                {
                    // Relationship conflicts flagged HideFromUser never produce a row.
                    if (!relConflict.HideFromUser)
                    {
                        int relId = 0;

                        // Roles other than Child and Relative are looked up as relationships by
                        // numeric id and listed field by field.
                        if (relConflict.Ftm.Role != Role.Child && relConflict.Ftm.Role != Role.Relative)
                        {
                            // Relationship ids are strings; one that does not parse as an integer
                            // is skipped with no row.
                            if (int.TryParse(relConflict.Ftm.Id, out relId))
                            {
                                var relationship = DataManager.Relationships.Get(relId);
                                var rfconflict = new RelationshipFieldConflict(relConflict);
                                foreach (var item in rfconflict.Fields)
                                {
                                    if (item.Value.ConflictResolutionType != ConflictResolutionType.PreventOverride)
                                    {
                                        // Only the Nature field has a label; any other field key
                                        // gives a row with an empty third column.
                                        string fieldStr = "";
                                        switch ((RelationshipFieldConflict.RelationshipField)item.Key)
                                        {
                                            case RelationshipFieldConflict.RelationshipField.Nature:
                                                fieldStr = "Nature";
                                                break;
                                        }

                                        ListViewItem item2 = new ListViewItem(new String[] 
                                        {
                                               GlobalStrings.Relationship, 
                                               relationship.ToString(),
                                               fieldStr 
                                         });
                                        conflictsList.Add(item2);
                                    }
                                }
                            }

                        }
                        else // this is either a child or a relative role
                        {
                            // don't filter based on gender - sometimes e.g. in adop-type they put their "parent" as husband or wife
                            var child = DataManager.People.Get(relConflict.Ftm.Target);
                            // Gender is not checked here; the person from Target and the person
                            // from Source are fetched as they are.
                            var parent = DataManager.People.Get(relConflict.Ftm.Source);
                            // find the particular child
                            var kid = child.GetChildren().ToList().Find(childKid => childKid.Person.ID == parent.ID);
                            // The conflict is resolved to the AMT side's current resolution before
                            // the check below, so the listed state reflects that resolution.
                            var res = relConflict.Amt.ConflictResolution;
                            var naturetypeConflict = new ChildFieldConflict(new ChildConflict(relConflict, kid));
                            this.ConflictMgr.ResolveConflict(naturetypeConflict.ChildConflict, res);
                            // Only the first field of the child conflict decides whether a row is
                            // shown; the row text joins both people with " and ".
                            if (naturetypeConflict.Fields[0].ConflictResolutionType != ConflictResolutionType.PreventOverride)
                            {
                                ListViewItem item2 = new ListViewItem(new String[]
                                {
                                    GlobalStrings.Relationship,
                                    child.ToString() + " and " + parent.ToString(),
                                    "Nature"
                                });
                                conflictsList.Add(item2);
                            }
                        }
                    }
                }

                foreach (var citationConflict in personConflict.Citations)
                {
                    ICitation citation = DataManager.Citations.Get(citationConflict.Ftm.Id);
                    var property = "";

                    // Wraps the citation conflict to split it into per-field entries keyed by
                    // CitationFields.
                    var fieldConfl = new CitationFieldConflict(citationConflict);
                    foreach (var item in fieldConfl.Fields)
                    {
                        if (item.Value.ConflictResolutionType != ConflictResolutionType.PreventOverride)
                        {

                            switch ((CitationFieldConflict.CitationFields)item.Key)
                            {
                                case (CitationFieldConflict.CitationFields.Text):
                                    property = GlobalStrings.CitationText;
                                    break;
                                case (CitationFieldConflict.CitationFields.Page):
                                    property = GlobalStrings.CitationDetail;
                                    break;
                                case (CitationFieldConflict.CitationFields.Note):
                                    property =  GlobalStrings.Notes;
                                    break;
                                case (CitationFieldConflict.CitationFields.Link):
                                    property = GlobalStrings.WebAddress;
                                    break;
                                case (CitationFieldConflict.CitationFields.SourceId):
                                    property = GlobalStrings.Source;
                                    break;
                            }

                            // The citation text is converted from RTF to plain text before
                            // display, and the field label goes through ToProper.
                            ListViewItem item2 = new ListViewItem(new String[] { GlobalStrings.SourceCitation, citation.ToString().RtfToText(true), property.ToProper() });
                            conflictsList.Add(item2);
                        }
                    }
                }

                foreach (var webLinkConflict in personConflict.Weblinks)
                {
                    int linkId = 0;

                    // Web link ids are strings; non-numeric ids produce no rows.
                    if (int.TryParse(webLinkConflict.Ftm.Id, out linkId))
                    {
                        var webLink = (person as IWebLinkContainer).WebLinks.Get(linkId);

                        var fieldConfl = new WeblinkFieldConflict(webLinkConflict);
                        // Each web link field not set to PreventOverride adds a row, and all of
                        // these rows read Person, the name with lifespans, and WebLink, so one
                        // link can show several identical rows.
                        foreach (var item in fieldConfl.Fields)
                        {
                            if (item.Value.ConflictResolutionType != ConflictResolutionType.PreventOverride)
                            {
                                ListViewItem item2 = new ListViewItem(new String[] { GlobalStrings.Person, convWithLifeSpans, GlobalStrings.WebLink });
                                conflictsList.Add(item2);
                            }
                        }
                    }
                }
            }

            foreach (var repoConflict in this.Conflicts.Repositories)
            {
                int repoId = 0;

                // Repository ids must parse as integers; others are skipped.
                if (int.TryParse(repoConflict.Ftm.Id, out repoId))
                {
                    var repository = DataManager.Repositories.Get(repoId);

                    var fieldConfl = new RepositoryFieldConflict(repoConflict);
                    var prop = "";
                    foreach (var item in fieldConfl.Fields)
                    {
                        if (item.Value.ConflictResolutionType != ConflictResolutionType.PreventOverride)
                        {
                            switch ((RepositoryFieldConflict.RepositoryField)item.Key)
                            {
                                case (RepositoryFieldConflict.RepositoryField.Address):
                                    prop = GlobalStrings.Address;
                                    break;
                                case (RepositoryFieldConflict.RepositoryField.CallNumber):
                                    prop = GlobalStrings.CallNumber;
                                    break;
                                case (RepositoryFieldConflict.RepositoryField.Email):
                                    prop = GlobalStrings.Email;
                                    break;
                                case (RepositoryFieldConflict.RepositoryField.Note):
                                    prop = GlobalStrings.Notes;
                                    break;
                                case (RepositoryFieldConflict.RepositoryField.Phone):
                                    prop = GlobalStrings.Phone;
                                    break;
                                case (RepositoryFieldConflict.RepositoryField.Name):
                                    prop = GlobalStrings.Name;
                                    break;
                            }


                            // TrimEnd(':') strips trailing colons from the label, so a label
                            // "Phone:" would show as "Phone".
                            ListViewItem item2 = new ListViewItem(new String[] { GlobalStrings.Repository, repository.ToString(), prop.ToProper().TrimEnd(':') });
                            conflictsList.Add(item2);
                        }
                    }
                }
            }

            foreach (var sourceConflict in this.Conflicts.Sources)
            {
                // Master sources are looked up by their string id directly, with no numeric parse.
                var source = DataManager.MasterSources.Get(sourceConflict.Ftm.Id);

                var fieldConfl = new SourceFieldConflict(sourceConflict);
                foreach (var item in fieldConfl.Fields)
                {
                    if (item.Value.ConflictResolutionType != ConflictResolutionType.PreventOverride)
                    {
                        var prop = "";
                        switch ((SourceFieldConflict.SourceField)item.Key)
                        {
                            case (SourceFieldConflict.SourceField.Author):
                                prop =  GlobalStrings.AuthorOriginator;
                                break;
                            case (SourceFieldConflict.SourceField.CallNumber):
                                prop =  GlobalStrings.CallNumber;
                                break;
                            case (SourceFieldConflict.SourceField.Note):
                                prop = GlobalStrings.Notes;
                                break;
                            case (SourceFieldConflict.SourceField.PublishDate):
                                prop = GlobalStrings.Date;
                                break;
                            case (SourceFieldConflict.SourceField.Publisher):
                                prop = GlobalStrings.Publisher;
                                break;
                            case (SourceFieldConflict.SourceField.PublishLocation):
                                prop = GlobalStrings.PublisherLocation;
                                break;
                            case (SourceFieldConflict.SourceField.Title):
                                prop = GlobalStrings.TitleOfSource;
                                break;
                            case (SourceFieldConflict.SourceField.Repository):
                                prop = GlobalStrings.SourceRepository;
                                break;
                        }

                        // Source rows use the same ToProper and colon trimming as repository rows.
                        ListViewItem item2 = new ListViewItem(new String[] { GlobalStrings.MasterSourcesTitle, source.ToString(), prop.ToProper().TrimEnd(':') });
                        conflictsList.Add(item2);
                    }
                }
            }

            foreach (var artConflict in this.Conflicts.Artifacts)
            {

                // Media items are also fetched by string id; the row text uses the artifact's
                // Caption.
                var artifact = DataManager.Media.Get(artConflict.Ftm.Id);

                var fieldConfl = new ArtifactFieldConflict(artConflict);
                foreach (var item in fieldConfl.Fields)
                {
                    if (item.Value.ConflictResolutionType != ConflictResolutionType.PreventOverride)
                    {
                        var prop = "";
                        switch ((ArtifactFieldConflict.ArtifactField)item.Key)
                        {
                            case (ArtifactFieldConflict.ArtifactField.Name):
                                prop = GlobalStrings.Caption;
                                break;
                            case (ArtifactFieldConflict.ArtifactField.Description):
                                prop = GlobalStrings.Description;
                                break;
                            case (ArtifactFieldConflict.ArtifactField.Date):
                                prop = GlobalStrings.Date;
                                break;
                        }
                        ListViewItem item2 = new ListViewItem(new String[] { GlobalStrings.MediaLabel, artifact.Caption, prop.ToProper() });
                        conflictsList.Add(item2);
                    }
                }
            }

            return conflictsList;
        }
        
        /// <summary>
        /// Sets every conflict in the collection back to ResolveMatchFtm through the manager.
        /// </summary>
        internal void ResolveFtm()
        {
            ResolveConflicts(ConflictResolutionType.ResolveMatchFtm);
        }

        /// <summary>
        /// Sets every conflict in the collection to ResolveMatchAmt through the manager.
        /// </summary>
        internal void ResolveAncestry()
        {
            ResolveConflicts(ConflictResolutionType.ResolveMatchAmt);
        }

        /// <summary>
        /// All resolution is left to ConflictManager.InitConflicts, which applies the type to the
        /// collection this presenter shares with the manual dialog.
        /// </summary>
        void ResolveConflicts(ConflictResolutionType type)
        {
            //delegated conflict resolution!
            ConflictMgr.InitConflicts(type);
        }

        /// <summary>
        /// Opens the manual resolution dialog modally on the current conflicts and returns its
        /// DialogResult; isSyncConflict is stored on the collection before the dialog receives it.
        /// </summary>
        internal DialogResult LaunchManualResoveDialog(bool isSyncConflict)
        {
            // AddNew creates the dialog inside this WorkItem's items, so it is built with the
            // WorkItem's services available to it.
            var resuiltsDlg = this.WorkItem.Items.AddNew<SyncConflictResolutionDialog>(); 
            this.Conflicts.IsSyncConflict = isSyncConflict;
            resuiltsDlg.Conflicts = this.Conflicts;
            resuiltsDlg.AmtProject = this.View.OriginalAmtProject;
            // InitDialog must run after Conflicts and AmtProject are assigned, since it sets up
            // the dialog from them.
            resuiltsDlg.InitDialog(); // due to the actual lack of Init functionality

            // The dialog is owned by the first form in Application.OpenForms, so at least one form
            // must be open, or the indexer throws.
            return resuiltsDlg.ShowDialog(Application.OpenForms[0]); 
        }
        #endregion
    }
}
