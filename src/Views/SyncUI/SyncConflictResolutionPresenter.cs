/*
 * Drives the sync conflict dialog: it lists conflicts by category, builds editor controls for the
 * conflict the user opens, records the user's per-field choices, and then writes those choices
 * back into the conflict objects. GetListViewItems makes bold list items whose Tag is the object
 * that GetConflicts later expands into text, note, fact and picture merge controls. Each control
 * carries a Tag that links it back to its conflict. Its change event either resolves the conflict
 * at once through the ConflictManager (facts, person notes, images) or stores a fielded copy in
 * _manuallyResolvedConflicts. PrepareResultConflicts reads that dictionary, copies each chosen
 * field value into both the Amt and Ftm sides, and resolves each conflict. The Conflicts setter
 * has to run first, because it creates and initializes the ConflictManager that the other methods
 * read through the _conflictMgr field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTM.Research;
using FTM.Research.Views;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using FTM.UI.PlanModule;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Person = FTM.Sync.Data.Person;
using FTM.UI.PlanModule.Views.SyncUI;
using MyFamily.Shared.Events;
using FTM.Shared.GedcomEntry;
using FTM.Shared.Managers;
using Date = FTM.Sync.Data.Date;
using Sex = MyFamily.Shared.Interfaces.Sex;
using Note = FTM.Sync.Data.Note;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>
    /// This presenter is used for handling the various points in which conflicts
    /// could be encountered during a download attempt.
    /// </summary>
    public partial class SyncConflictResolutionPresenter : Presenter<ISyncConflictResolutionDialog>
    {
        #region Properties

        /// <summary>
        /// Gets the data manager
        /// </summary>
        private IDataService _dataManager;

        /// <summary>
        /// Looked up from the work item's services on first use and cached, so every later call
        /// returns the same instance.
        /// </summary>
        private IDataService DataManager
        {
            get
            {
                // The null check makes the lookup lazy; code that reads the _dataManager field
                // directly sees null until this getter has run once.
                if (this._dataManager == null)
                {
                    this._dataManager = this.WorkItem.Services.Get<IDataService>(true);
                }
                return this._dataManager;
            }
        }

        /// <summary>
        /// Gets the conflict manager
        /// </summary>
        ConflictManager _conflictMgr;

        /// <summary>
        /// Built on first access around the current data service; the Conflicts setter goes through
        /// this getter, which is what populates the _conflictMgr field used elsewhere.
        /// </summary>
        private ConflictManager ConflictMgr
        {
            get
            {
                if (_conflictMgr == null)
                {
                    _conflictMgr = new ConflictManager(this.DataManager);
                }
                return _conflictMgr;
            }
            set { _conflictMgr = value; }
        }

        /// <summary>
        /// Holds the user's manual per-field choices. The key is the underlying conflict and the
        /// value is the fielded wrapper whose field entries carry the chosen resolution.
        /// mergeTextControl_MergeTextModified fills it, GetConflicts reads it to redisplay earlier
        /// choices, and PrepareResultConflicts applies it.
        /// </summary>
        Dictionary<FTM.Sync.Data.Conflict, IFieldedConflict> _manuallyResolvedConflicts = new Dictionary<FTM.Sync.Data.Conflict, IFieldedConflict>();
        #endregion Properties

        /// <summary>
        /// Applies the stored manual choices before the sync continues. For each manually resolved
        /// item it asks FtmDataNeedsEdit (FtmSourceDataNeedsEdit for sources) whether field values
        /// must be merged. If so, the matching Edit method writes the chosen values into both sides
        /// and the conflict is resolved as Amalgamated; if not, the resolution type reported
        /// through the out parameter is passed to ResolveConflict. People are walked first
        /// (FamilySearch, citations, relationships, note, weblinks), then repositories, sources and
        /// artifacts.
        /// </summary>
        public void PrepareResultConflicts()
        {
            // Keyed by FtmFamilyId so that every relationship belonging to the same family ends up
            // with the same Amt and Ftm operations.
            Dictionary<string, RelationshipConflict> preparedRelationships = new Dictionary<string, RelationshipConflict>();
            // The same citation conflict can be listed under several people; this list ensures it
            // is merged and resolved only once.
            List<CitationConflict> preparedCitations = new List<CitationConflict>();
            foreach (var p in _conflictMgr.Conflicts.People)
            {
                // FamilySearch is null when the person has no FamilySearch conflict, and then
                // there is nothing to apply.
                if (p.FamilySearch != null)
                {
                    if (this._manuallyResolvedConflicts.ContainsKey(p.FamilySearch))
                    {
                        FamilySearchFieldConflict result = this._manuallyResolvedConflicts[p.FamilySearch] as FamilySearchFieldConflict;
                        ConflictResolutionType type = ConflictResolutionType.Amalgamated;
                        // FtmDataNeedsEdit decides between merging field values (edit plus
                        // Amalgamated) and resolving with the single type it returns in type.
                        if (FtmDataNeedsEdit(result, out type))
                        {
                            // The edit has to come before ResolveConflict so that the merged
                            // values are already on both sides when the conflict is marked
                            // Amalgamated.
                            EditFamilySearchConflict(p.FamilySearch, result);
                            this.ConflictMgr.ResolveConflict(p.FamilySearch, ConflictResolutionType.Amalgamated);
                        }
                        else
                        {
                            this.ConflictMgr.ResolveConflict(p.FamilySearch, type);
                        }
                    }
                }
                foreach (var c in p.Citations)
                {
                    // Citations whose Amt side is self-closing are skipped entirely, even when a
                    // manual choice exists for them.
                    if (!c.Amt.IsSelfClosing)
                    {
                        if (this._manuallyResolvedConflicts.ContainsKey(c) && !preparedCitations.Contains(c))
                        {
                            preparedCitations.Add(c);
                            CitationFieldConflict result = this._manuallyResolvedConflicts[c] as CitationFieldConflict;
                            ConflictResolutionType type = ConflictResolutionType.Amalgamated;
                            if (FtmDataNeedsEdit(result, out type))
                            {
                                EditCitationConflict(c, result);
                                this.ConflictMgr.ResolveConflict(c, ConflictResolutionType.Amalgamated);
                            }
                            else
                            {
                                this.ConflictMgr.ResolveConflict(c, type);
                            }
                        }
                    }
                }
                foreach (var r in p.Relationships)
                {
                    // Hidden relationships never get a choice of their own. The first relationship
                    // seen for a family id is stored; a hidden one seen later copies the stored
                    // operations, so it follows its visible sibling.
                    if (r.HideFromUser)
                    {
                        if (preparedRelationships.ContainsKey(r.FtmFamilyId))
                        {
                            r.Amt.Operation = preparedRelationships[r.FtmFamilyId].Amt.Operation;
                            r.Ftm.Operation = preparedRelationships[r.FtmFamilyId].Ftm.Operation;
                        }
                        else
                        {
                            preparedRelationships.Add(r.FtmFamilyId, r);
                        }
                    }
                    else
                    {
                        // Visible relationships are matched to a manual choice by ItemId rather
                        // than by reference. The first dictionary key with an equal ItemId wins,
                        // whatever its conflict type.
                        var itemId = r.ItemId;
                        var key = _manuallyResolvedConflicts.Keys.FirstOrDefault(t => t.ItemId == itemId);
                        if (key != null)
                        {
                            var result = _manuallyResolvedConflicts[key];
                            // The relationship is marked Amalgamated, and only the choice stored
                            // under field key 0 decides which side's operation is then cancelled;
                            // any other resolution leaves both operations in place.
                            this.ConflictMgr.ResolveConflict(r, ConflictResolutionType.Amalgamated);
                            if (result.Fields[0].ConflictResolutionType == ConflictResolutionType.AmtWins)
                            {
                                r.Ftm.Operation = OperationType.None;
                            }
                            else if (result.Fields[0].ConflictResolutionType == ConflictResolutionType.FtmWins)
                            {
                                r.Amt.Operation = OperationType.None;
                            }
                        }
                        else if (r.Amt.ConflictResolution == ConflictResolutionType.FtmWins)
                        {
                            r.Amt.Operation = OperationType.None;
                        }
                        else if (r.Ftm.ConflictResolution == ConflictResolutionType.AmtWins)
                        {
                            r.Ftm.Operation = OperationType.None;
                        }

                        // A visible relationship pushes its operations into the stored entry for
                        // its family, so a hidden relationship stored earlier also picks them up.
                        // With two visible ones, the later one's operations overwrite the stored
                        // entry.
                        if (preparedRelationships.ContainsKey(r.FtmFamilyId))
                        {
                            preparedRelationships[r.FtmFamilyId].Amt.Operation = r.Amt.Operation;
                            preparedRelationships[r.FtmFamilyId].Ftm.Operation = r.Ftm.Operation;
                        }
                        else
                        {
                            preparedRelationships.Add(r.FtmFamilyId, r);
                        }
                    }
                }
                // Only the append resolutions need work here; the win resolutions are left to the
                // conflict manager.
                if (p.Person.Note != null)
                {
                    // Merging an amended note is too risky, so we'll just add the new text
                    // to the end of the existing note.
                    if (p.Person.Note.ConflictResolution == ConflictResolutionType.AmtAppend
                        || p.Person.Note.ConflictResolution == ConflictResolutionType.FtmAppend)
                    {
                        int noteId = 0;
                        // Note ids that do not parse as integers cannot be looked up in the data
                        // store, so their append choice is silently not applied.
                        if (Int32.TryParse(p.Person.Note.Id, out noteId))
                        {
                            INote note = DataManager.Notes.Get((NoteID)noteId);
                            // The appended text is written straight into the local note. The
                            // conflict is then switched to FtmWins so that the now-merged local
                            // note is kept instead of the incoming value.
                            note.Text = EditNoteField(p.Person.Note.ConflictResolution, note.Text, p.Person.Note.Value);
                            p.Person.Note.ConflictResolution = ConflictResolutionType.FtmWins;
                        }
                    }
                }

                // Unlike citations, weblinks are neither checked for self-closing nor
                // de-duplicated.
                foreach (var w in p.Weblinks)
                {
                    if (this._manuallyResolvedConflicts.ContainsKey(w))
                    {
                        WeblinkFieldConflict result = this._manuallyResolvedConflicts[w] as WeblinkFieldConflict;
                        ConflictResolutionType type = ConflictResolutionType.Amalgamated;
                        if (FtmDataNeedsEdit(result, out type))
                        {
                            EditWeblinkConflict(w, result);
                            this.ConflictMgr.ResolveConflict(w, ConflictResolutionType.Amalgamated);
                        }
                        else
                        {
                            this.ConflictMgr.ResolveConflict(w, type);
                        }
                    }
                }
            }
            // Repositories, sources and artifacts are top-level collections, so each conflict is
            // visited exactly once and needs no de-duplication list.
            foreach (RepositoryConflict r in _conflictMgr.Conflicts.Repositories)
            {
                if (this._manuallyResolvedConflicts.ContainsKey(r))
                {
                    RepositoryFieldConflict result = this._manuallyResolvedConflicts[r] as RepositoryFieldConflict;
                    ConflictResolutionType type = ConflictResolutionType.Amalgamated;
                    if (FtmDataNeedsEdit(result, out type))
                    {
                        EditRepositoryConflict(r, result);
                        this.ConflictMgr.ResolveConflict(r, ConflictResolutionType.Amalgamated);
                    }
                    else
                    {
                        this.ConflictMgr.ResolveConflict(r, type);
                    }
                }
            }
            foreach (SourceConflict s in _conflictMgr.Conflicts.Sources)
            {
                if (this._manuallyResolvedConflicts.ContainsKey(s))
                {
                    SourceFieldConflict result = this._manuallyResolvedConflicts[s] as SourceFieldConflict;
                    ConflictResolutionType type = ConflictResolutionType.Amalgamated;
                    // Sources use their own check, FtmSourceDataNeedsEdit, instead of the general
                    // FtmDataNeedsEdit.
                    if (FtmSourceDataNeedsEdit(result, out type))
                    {
                        EditSourceConflict(s, result);
                        this.ConflictMgr.ResolveConflict(s, ConflictResolutionType.Amalgamated);
                    }
                    else
                    {
                        this.ConflictMgr.ResolveConflict(s, type);
                    }
                }
            }
            foreach (ArtifactConflict a in _conflictMgr.Conflicts.Artifacts)
            {
                if (this._manuallyResolvedConflicts.ContainsKey(a))
                {
                    ArtifactFieldConflict result = this._manuallyResolvedConflicts[a] as ArtifactFieldConflict;
                    ConflictResolutionType type = ConflictResolutionType.Amalgamated;
                    if (FtmDataNeedsEdit(result, out type))
                    {
                        EditArtifactConflict(a, result);
                        this.ConflictMgr.ResolveConflict(a, ConflictResolutionType.Amalgamated);
                    }
                    else
                    {
                        this.ConflictMgr.ResolveConflict(a, type);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each resolved weblink field into both sides. ProcessFieldedResult runs first so
        /// that AmtField already holds the winning or appended value; that is why AmtField alone is
        /// then written to Amt and Ftm. Fields whose resolution is None are left alone.
        /// </summary>
        private void EditWeblinkConflict(WeblinkConflict webLink, WeblinkFieldConflict webLinkFieldConflict)
        {
            foreach (var kvp in webLinkFieldConflict.Fields)
            {
                if (kvp.Value.ConflictResolutionType != ConflictResolutionType.None)
                {
                    ProcessFieldedResult(kvp.Value.ConflictResolutionType, webLinkFieldConflict, kvp.Key);

                    switch ((WeblinkFieldConflict.WeblinkFields)kvp.Key)
                    {
                        case WeblinkFieldConflict.WeblinkFields.Name:
                            // After ProcessFieldedResult, an FtmWins choice has copied the Ftm
                            // value into AmtField, so this one assignment covers every resolution.
                            webLink.Amt.Name = webLink.Ftm.Name = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case WeblinkFieldConflict.WeblinkFields.Url:
                            webLink.Amt.Url = webLink.Ftm.Url = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern as the other Edit methods, but the FamilySearch wrapper has only one
        /// handled field key, 0, which holds the FamilySearch id.
        /// </summary>
        private void EditFamilySearchConflict(FamilySearchConflict familySearch, FamilySearchFieldConflict familySearchFieldConflict)
        {
            foreach (var kvp in familySearchFieldConflict.Fields)
            {
                if (kvp.Value.ConflictResolutionType != ConflictResolutionType.None)
                {
                    ProcessFieldedResult(kvp.Value.ConflictResolutionType, familySearchFieldConflict, kvp.Key);

                    switch ((kvp.Key))
                    {
                        case 0:
                            familySearch.Amt.FamilySearchId = familySearch.Ftm.FamilySearchId = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the Conflicts to be displayed in the dialog
        /// </summary>
        public ConflictCollection Conflicts
        {
            set
            {
                ConflictCollection conflicts = value;

                // Assigning through the ConflictMgr property creates the manager on first use, so
                // this setter is what makes the _conflictMgr field non-null.
                this.ConflictMgr.Conflicts = conflicts;
                // Every conflict starts out as FtmWins, so anything the user never touches keeps
                // the local value.
                this.ConflictMgr.InitConflicts(ConflictResolutionType.FtmWins);
            }
        }

        /// <summary>
        /// Artifact fields mix strings and a Date; the Date branch relies on ProcessFieldedResult
        /// having already handled FieldConflict&lt;Date&gt;.
        /// </summary>
        private void EditArtifactConflict(ArtifactConflict artifactConflict, ArtifactFieldConflict artifactFieldConflict)
        {
            foreach (var kvp in artifactFieldConflict.Fields)
            {
                if (kvp.Value.ConflictResolutionType != ConflictResolutionType.None)
                {
                    ProcessFieldedResult(kvp.Value.ConflictResolutionType, artifactFieldConflict, kvp.Key);

                    switch ((ArtifactFieldConflict.ArtifactField)kvp.Key)
                    {
                        case ArtifactFieldConflict.ArtifactField.Name:
                            artifactConflict.Amt.Name = artifactConflict.Ftm.Name = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case ArtifactFieldConflict.ArtifactField.Date:
                            artifactConflict.Amt.Date = artifactConflict.Ftm.Date = ((FieldConflict<Date>)kvp.Value).AmtField;
                            break;
                        case ArtifactFieldConflict.ArtifactField.Description:
                            artifactConflict.Amt.Description = artifactConflict.Ftm.Description = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The Note field copies the Note object reference, not its text, into both sides, so Amt
        /// and Ftm then share one Note instance.
        /// </summary>
        private void EditCitationConflict(CitationConflict citationConflict, CitationFieldConflict citationFieldConflict)
        {
            foreach (var kvp in citationFieldConflict.Fields)
            {
                if (kvp.Value.ConflictResolutionType != ConflictResolutionType.None)
                {
                    ProcessFieldedResult(kvp.Value.ConflictResolutionType, citationFieldConflict, kvp.Key);

                    switch ((CitationFieldConflict.CitationFields)kvp.Key)
                    {
                        case CitationFieldConflict.CitationFields.Note:
                            citationConflict.Amt.Note = citationConflict.Ftm.Note = ((FieldConflict<Note>)kvp.Value).AmtField;
                            break;
                        case CitationFieldConflict.CitationFields.Page:
                            citationConflict.Amt.Page = citationConflict.Ftm.Page = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case CitationFieldConflict.CitationFields.Text:
                            citationConflict.Amt.Text = citationConflict.Ftm.Text = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case CitationFieldConflict.CitationFields.Link:
                            citationConflict.Amt.Link = citationConflict.Ftm.Link = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Passes noteAsText true, so an append on the source note joins the plain strings with a
        /// space instead of doing an RTF merge.
        /// </summary>
        private void EditSourceConflict(SourceConflict sourceConflict, SourceFieldConflict sourceFieldConflict)
        {
            foreach (var kvp in sourceFieldConflict.Fields)
            {
                if (kvp.Value.ConflictResolutionType != ConflictResolutionType.None)
                {
                    ProcessFieldedResult(kvp.Value.ConflictResolutionType, sourceFieldConflict, kvp.Key, true);

                    switch ((SourceFieldConflict.SourceField)kvp.Key)
                    {
                        case SourceFieldConflict.SourceField.Note:
                            sourceConflict.Amt.Note = sourceConflict.Ftm.Note = ((FieldConflict<Note>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.Author:
                            sourceConflict.Amt.Author = sourceConflict.Ftm.Author = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.CallNumber:
                            sourceConflict.Amt.CallNumber = sourceConflict.Ftm.CallNumber = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.PublishDate:
                            sourceConflict.Amt.PublishDate = sourceConflict.Ftm.PublishDate = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.Publisher:
                            sourceConflict.Amt.Publisher = sourceConflict.Ftm.Publisher = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.PublishLocation:
                            sourceConflict.Amt.PublishLocation = sourceConflict.Ftm.PublishLocation = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.Title:
                            sourceConflict.Amt.Title = sourceConflict.Ftm.Title = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case SourceFieldConflict.SourceField.Repository:
                            // The repository field holds an id string, not a name;
                            // CreateSourceControls turns it into names only for display.
                            sourceConflict.Amt.RepositoryId = sourceConflict.Ftm.RepositoryId = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Repository counterpart of the other Edit methods; unlisted field keys still go through
        /// ProcessFieldedResult but are not copied to either side.
        /// </summary>
        private void EditRepositoryConflict(RepositoryConflict repositoryConflict, RepositoryFieldConflict repositoryFieldConflict)
        {
            foreach (var kvp in repositoryFieldConflict.Fields)
            {
                if (kvp.Value.ConflictResolutionType != ConflictResolutionType.None)
                {
                    ProcessFieldedResult(kvp.Value.ConflictResolutionType, repositoryFieldConflict, kvp.Key);

                    switch ((RepositoryFieldConflict.RepositoryField)kvp.Key)
                    {
                        case RepositoryFieldConflict.RepositoryField.Note:
                            repositoryConflict.Amt.Note = repositoryConflict.Ftm.Note = ((FieldConflict<Note>)kvp.Value).AmtField;
                            break;
                        case RepositoryFieldConflict.RepositoryField.Address:
                            repositoryConflict.Amt.Address = repositoryConflict.Ftm.Address = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case RepositoryFieldConflict.RepositoryField.CallNumber:
                            repositoryConflict.Amt.CallNumber = repositoryConflict.Ftm.CallNumber = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case RepositoryFieldConflict.RepositoryField.Email:
                            repositoryConflict.Amt.Email = repositoryConflict.Ftm.Email = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case RepositoryFieldConflict.RepositoryField.Name:
                            repositoryConflict.Amt.Name = repositoryConflict.Ftm.Name = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        case RepositoryFieldConflict.RepositoryField.Phone:
                            repositoryConflict.Amt.Phone = repositoryConflict.Ftm.Phone = ((FieldConflict<string>)kvp.Value).AmtField;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Makes the Amt and Ftm values of one field agree according to the resolution. AmtWins
        /// copies Amt to Ftm, FtmWins copies Ftm to Amt, and the append types store the combined
        /// value in both. Only string, Note and Date fields are handled; any other field type, and
        /// any other resolution, is left unchanged.
        /// </summary>
        private void ProcessFieldedResult(ConflictResolutionType resolution, IFieldedConflict conflict, int field, bool noteAsText = false)
        {
            switch (resolution)
            {
                case ConflictResolutionType.AmtWins:
                    if (conflict.Fields[field] is FieldConflict<string>)
                    {
                        ((FieldConflict<string>)conflict.Fields[field]).FtmField = ((FieldConflict<string>)conflict.Fields[field]).AmtField;
                    }
                    else if (conflict.Fields[field] is FieldConflict<Note>)
                    {
                        ((FieldConflict<Note>)conflict.Fields[field]).FtmField = ((FieldConflict<Note>)conflict.Fields[field]).AmtField;
                    }
                    else if (conflict.Fields[field] is FieldConflict<Date>)
                    {
                        ((FieldConflict<Date>)conflict.Fields[field]).FtmField = ((FieldConflict<Date>)conflict.Fields[field]).AmtField;
                    }
                    break;
                case ConflictResolutionType.FtmWins:
                    if (conflict.Fields[field] is FieldConflict<string>)
                    {
                        ((FieldConflict<string>)conflict.Fields[field]).AmtField = ((FieldConflict<string>)conflict.Fields[field]).FtmField;
                    }
                    else if (conflict.Fields[field] is FieldConflict<Note>)
                    {
                        ((FieldConflict<Note>)conflict.Fields[field]).AmtField = ((FieldConflict<Note>)conflict.Fields[field]).FtmField;
                    }
                    else if (conflict.Fields[field] is FieldConflict<Date>)
                    {
                        ((FieldConflict<Date>)conflict.Fields[field]).AmtField = ((FieldConflict<Date>)conflict.Fields[field]).FtmField;
                    }
                    break;
                case ConflictResolutionType.AmtAppend:
                case ConflictResolutionType.FtmAppend:
                    // Append is supported only for string and Note fields; a Date field with an
                    // append resolution falls through unchanged.
                    if (conflict.Fields[field] is FieldConflict<string>)
                    {
                        ((FieldConflict<string>)conflict.Fields[field]).FtmField = ((FieldConflict<string>)conflict.Fields[field]).AmtField = EditTextField(resolution, ((FieldConflict<string>)conflict.Fields[field]).FtmField, ((FieldConflict<string>)conflict.Fields[field]).AmtField);
                    }
                    else if (conflict.Fields[field] is FieldConflict<Note>)
                    {
                        // noteAsText chooses a plain space join for source notes; other notes go
                        // through the RTF-aware EditNoteField. Either way, the Value of the
                        // existing Note objects is changed in place.
                        if (noteAsText)
                        {
                            ((FieldConflict<Note>)conflict.Fields[field]).FtmField.Value =
                                ((FieldConflict<Note>)conflict.Fields[field]).AmtField.Value = EditTextField(resolution, ((FieldConflict<Note>)conflict.Fields[field]).FtmField.Value, ((FieldConflict<Note>)conflict.Fields[field]).AmtField.Value);
                        }
                        else
                        {
                            ((FieldConflict<Note>)conflict.Fields[field]).FtmField.Value =
                                    ((FieldConflict<Note>)conflict.Fields[field]).AmtField.Value = EditNoteField(resolution, ((FieldConflict<Note>)conflict.Fields[field]).FtmField.Value, ((FieldConflict<Note>)conflict.Fields[field]).AmtField.Value);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Combines plain text for the append resolutions by putting the preferred side first with
        /// one space between. Example: FtmAppend, ftm "A", amt "B" gives "A B". Any other
        /// resolution returns a single side, defaulting to ftmField.
        /// </summary>
        private static string EditTextField(ConflictResolutionType resolution, string ftmField, string amtField)
        {
            switch (resolution)
            {
                case ConflictResolutionType.AmtAppend:
                    return amtField + " " + ftmField;
                case ConflictResolutionType.FtmAppend:
                    return ftmField + " " + amtField;
                case ConflictResolutionType.AmtWins:
                    return amtField;
                case ConflictResolutionType.FtmWins:
                    return ftmField;
                default:
                    return ftmField;
            }
        }

        /// <summary>
        /// RTF counterpart of EditTextField. The append cases use Utils.RtfAppend with the
        /// preferred side first, while AmtWins and FtmWins return a side unchanged.
        /// </summary>
        private static string EditNoteField(ConflictResolutionType resolution, string ftmNote, string amtNote)
        {
            string mergedResult = ftmNote;
            switch (resolution)
            {
                case ConflictResolutionType.AmtAppend:
                    mergedResult = Utils.RtfAppend(amtNote, ftmNote, true);
                    break;
                case ConflictResolutionType.FtmAppend:
                    mergedResult = Utils.RtfAppend(ftmNote, amtNote, true);
                    break;
                case ConflictResolutionType.AmtWins:
                    return amtNote;
                case ConflictResolutionType.FtmWins:
                    return ftmNote;
            }

            // In RTF, \fs sets the font size in half-points, so this turns 12-point runs into
            // 8.5-point runs. It applies only to appended results and to the default path, which
            // returns the Ftm note.
            return mergedResult.Replace(@"\fs24 ", @"\fs17 ");
        }

        /// <summary>
        /// Builds one bold list item per conflict of the requested data type. Each item's Tag holds
        /// the object that GetConflicts later expands into controls. An unrecognized type yields an
        /// empty array.
        /// </summary>
        internal System.Windows.Forms.ListViewItem[] GetListViewItems(Type conflictType, System.Windows.Forms.ListViewGroup group)
        {
            List<System.Windows.Forms.ListViewItem> results = new List<System.Windows.Forms.ListViewItem>();

            if (conflictType.Equals(typeof(FTM.Sync.Data.Person)))
            {
                foreach (var c in _conflictMgr.Conflicts.People)
                {
                    // GetConflicts always adds a person summary control, so a count above one
                    // means there is at least one real conflict control. This builds the full set
                    // of controls just to count them.
                    if (GetConflicts(c).Length > 1)
                    {
                        // The label comes from the local person record, found by the conflict's
                        // person id.
                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(DataManager.People.Get(c.Person.Id).ToString(), group);
                        item.Tag = c;
                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                        results.Add(item);
                    }
                }
            }
            else if (conflictType.Equals(typeof(FTM.Sync.Data.Relationship)))
            {
                foreach (var c in _conflictMgr.Conflicts.People)
                {
                    foreach (var relationship in c.Relationships)
                    {
                        // Hidden relationships, those with no resolution, and those whose Amt side
                        // is self-closing are never listed.
                        if (!relationship.HideFromUser && relationship.Amt.ConflictResolution != ConflictResolutionType.None && !relationship.Amt.IsSelfClosing)
                        {
                            if (relationship.Amt.Role != Role.Mother && relationship.Amt.Role != Role.Father)
                            {
                                // Relationships other than mother and father roles are shown as
                                // relationship conflicts. They are listed only if the wrapper
                                // reports a conflict and the Ftm id parses as an integer.
                                RelationshipFieldConflict rfc = new RelationshipFieldConflict(relationship);
                                if (rfc.HasConflicts)
                                {
                                    int relationshipId = 0;
                                    if (int.TryParse(relationship.Ftm.Id, out relationshipId))
                                    {
                                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(DataManager.Relationships.Get((RelationshipID)relationshipId).ToString(), group);
                                        item.Tag = rfc;
                                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                                        results.Add(item);
                                    }
                                }
                            }
                            else if (relationship.Amt.Role == Role.Mother || relationship.Amt.Role == Role.Father)
                            {
                                // Mother and father roles are shown as a parent-child pair
                                // instead: Target is looked up as the parent and Source as the
                                // child. The pair is skipped if either person is missing locally.
                                var relationSpouse = DataManager.People.Get(relationship.Amt.Target);
                                var child = DataManager.People.Get(relationship.Amt.Source);
                                if (relationSpouse != null && child != null)
                                {
                                    // Finds the parent's existing local child record for this
                                    // person; Find returns null if the child is not among the
                                    // parent's children.
                                    var existingChild = relationSpouse.GetChildren().ToList().Find(kid => kid.Person.ID == child.ID);
                                    var conflictResolution = relationship.Ftm.ConflictResolution;
                                    ChildFieldConflict cfc = new ChildFieldConflict(new ChildConflict(relationship, existingChild));
                                    // The child conflict is resolved with the relationship's Ftm
                                    // resolution while the list is being built, before
                                    // HasConflicts is checked.
                                    this._conflictMgr.ResolveConflict(cfc.ChildConflict, conflictResolution);
                                    if (cfc.HasConflicts)
                                    {
                                        // Labelled as "parent and child" from the two local person
                                        // records.
                                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(relationSpouse.ToString() + " and " + child.ToString(), group);
                                        item.Tag = cfc;
                                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                                        results.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (conflictType.Equals(typeof(FTM.Sync.Data.Repository)))
            {
                foreach (var c in _conflictMgr.Conflicts.Repositories)
                {
                    RepositoryFieldConflict rfc = new RepositoryFieldConflict(c);
                    int repositoryId = 0;
                    // Repositories with a non-integer Ftm id are skipped even when they have
                    // conflicts.
                    if (rfc.HasConflicts && int.TryParse(c.Ftm.Id, out repositoryId))
                    {
                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(DataManager.Repositories.Get((RepositoryID)repositoryId).ToString(), group);
                        item.Tag = rfc;
                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                        results.Add(item);
                    }
                }
            }
            else if (conflictType.Equals(typeof(FTM.Sync.Data.Source)))
            {
                foreach (var c in _conflictMgr.Conflicts.Sources)
                {
                    SourceFieldConflict sfc = new SourceFieldConflict(c);
                    if (sfc.HasConflicts)
                    {
                        // Unlike repositories, the source id string is cast to SourceID directly,
                        // with no integer parse.
                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(DataManager.MasterSources.Get((SourceID)c.Ftm.Id).ToString(), group);
                        item.Tag = sfc;
                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                        results.Add(item);
                    }
                }
            }
            else if (conflictType.Equals(typeof(FTM.Sync.Data.Citation)))
            {
                // The same citation can appear under several people; this list keeps it to a
                // single list item.
                List<CitationConflict> citationConflicts = new List<CitationConflict>();
                foreach (var c in _conflictMgr.Conflicts.People)
                {
                    foreach (CitationConflict citationConflict in c.Citations)
                    {
                        if (!citationConflicts.Contains(citationConflict))
                        {
                            citationConflicts.Add(citationConflict);
                            CitationFieldConflict cfc = new CitationFieldConflict(citationConflict);
                            if (cfc.HasConflicts)
                            {
                                // The citation is formatted with the default citation format,
                                // which is RTF, and converted to plain text for the list label.
                                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(RtfUtils.RtfToText(DataManager.Citations.Get((SourceID)citationConflict.Ftm.Id).ToString(CitationFormatInfo.Default.DefaultFormat) , true), group);
                                item.Tag = cfc;
                                item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                                results.Add(item);
                            }
                        }
                    }
                }
            }
            else if (conflictType.Equals(typeof(FTM.Sync.Data.Artifact)))
            {
                foreach (var a in _conflictMgr.Conflicts.Artifacts)
                {
                    ArtifactFieldConflict afc = new ArtifactFieldConflict(a);
                    if (afc.HasConflicts)
                    {
                        // Artifacts are labelled from the local media record of their Ftm id.
                        System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(DataManager.Media.Get((MediaID)a.Ftm.Id).ToString(), group);
                        item.Tag = afc;
                        item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
                        results.Add(item);
                    }
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Expands one tagged object into its controls. A PersonConflict yields a summary plus
        /// controls for FamilySearch, facts, notes, weblinks and image. Each fielded wrapper is
        /// first swapped for any stored manual copy, so earlier choices reappear.
        /// </summary>
        internal UserControl[] GetConflicts(object conflict)
        {
            //this might be a drill in to an already resolved conflict, so first find if there is one in the manualresolution table that needs to take precedence.
            List<UserControl> results = new List<UserControl>();
            if (conflict is FTM.Sync.Data.PersonConflict)
            {
                var c = conflict as PersonConflict;
                var person = DataManager.People.Get(c.Person.Id);
                UserControl pCtrl = new FTM.Research.Views.PersonSummaryControl(person);
                pCtrl.Dock = DockStyle.Top;
                results.Add(pCtrl);

                // Only FamilySearch conflicts with a resolution other than None get controls.
                if (c.FamilySearch != null && c.FamilySearch.Amt.ConflictResolution != ConflictResolutionType.None)
                {
                    var templist = CreateControls(new FamilySearchFieldConflict(c.FamilySearch), c.FamilySearch);
                    results.AddRange(templist);
                }
                foreach (var f in c.Facts)
                {
                    // CreateFactControl returns null when the fact no longer exists locally, and
                    // such facts are dropped.
                    UserControl uc = CreateFactControl(f, (PersonID)c.Person.Id);
                    if (uc != null)
                    {
                        results.Add(uc);
                    }
                }
                if (c.Person.Note != null && c.Person.Note.ConflictResolution != ConflictResolutionType.None)
                {
                    var tempNote = CreateNoteControl(c.Person.Note);
                    if (tempNote != null)
                    {
                        // The Tag pairs the person conflict with a flag, false for the ordinary
                        // note, which noteControl_MergeNoteModified uses to pick the note to
                        // update.
                        tempNote.Tag = new System.Tuple<PersonConflict, bool>(c, false);
                        results.Add(tempNote);
                    }
                }
                if (c.Person.ResearchNote != null && c.Person.ResearchNote.ConflictResolution != ConflictResolutionType.None)
                {
                    // Research notes get a control that does not allow append, and their Tag flag
                    // is true.
                    var tempNote = CreateNoteControl(c.Person.ResearchNote, true);
                    if (tempNote != null)
                    {
                        tempNote.Tag = new System.Tuple<PersonConflict, bool>(c, true);
                        results.Add(tempNote);
                    }
                }
                foreach (var w in c.Weblinks)
                {
                    if (w.Amt.ConflictResolution != ConflictResolutionType.None)
                    {
                        System.Collections.Generic.IEnumerable<System.Windows.Forms.UserControl> tempList = CreateControls(new WeblinkFieldConflict(w), w);
                        results.AddRange(tempList);
                    }
                }
                if (c.ImageConflict != null)
                {
                    // Female persons get the pink placeholder image; every other sex value gets
                    // the blue one.
                    var image = GlobalResources.male_blue;
                    if (person.Sex == Sex.Female)
                        image = GlobalResources.female_pink;
                    var control = CreateImageConflictControl(c.ImageConflict, image);
                    if (control != null)
                    {
                        // The picture handler recognizes image controls by this PersonConflict
                        // Tag.
                        control.Tag = c;
                        results.Add(control);
                    }
                }
            }
            else if (conflict is ChildFieldConflict)
            {
                ChildFieldConflict childConflict = conflict as ChildFieldConflict;
                if (_manuallyResolvedConflicts.ContainsKey(childConflict.ChildConflict))
                {
                    // After this swap the object is the stored fielded wrapper.
                    // mergeTextControl_MergeTextModified stores a ChildFieldConflict for a
                    // ChildConflict key, so the cast below still matches.
                    conflict = _manuallyResolvedConflicts[childConflict.ChildConflict];
                }
                results.AddRange(CreateControls(conflict as IFieldedConflict, (conflict as ChildFieldConflict).ChildConflict));
            }
            else if (conflict is RelationshipFieldConflict)
            {
                RelationshipFieldConflict relationshipFieldConflict = conflict as RelationshipFieldConflict;
                if (_manuallyResolvedConflicts.ContainsKey(relationshipFieldConflict.RelationshipConflict))
                {
                    conflict = _manuallyResolvedConflicts[relationshipFieldConflict.RelationshipConflict];
                }
                results.AddRange(CreateControls(conflict as IFieldedConflict, (conflict as RelationshipFieldConflict).RelationshipConflict));
            }
            else if (conflict is RepositoryFieldConflict)
            {
                RepositoryFieldConflict repositoryFieldConflict = conflict as RepositoryFieldConflict;
                if (_manuallyResolvedConflicts.ContainsKey(repositoryFieldConflict.RepositoryConflict))
                {
                    conflict = _manuallyResolvedConflicts[repositoryFieldConflict.RepositoryConflict];
                }
                results.AddRange(CreateControls(conflict as IFieldedConflict, (conflict as RepositoryFieldConflict).RepositoryConflict));
            }
            else if (conflict is SourceFieldConflict)
            {
                SourceFieldConflict sourceFieldConflict = conflict as SourceFieldConflict;
                if (_manuallyResolvedConflicts.ContainsKey(sourceFieldConflict.SourceConflict))
                {
                    conflict = _manuallyResolvedConflicts[sourceFieldConflict.SourceConflict];
                }
                // Sources use CreateSourceControls, which also shows repository names and
                // source-specific notes.
                results.AddRange(CreateSourceControls(conflict as IFieldedConflict, (conflict as SourceFieldConflict).SourceConflict));
            }
            else if (conflict is CitationFieldConflict)
            {
                CitationFieldConflict citationFieldConflict = conflict as CitationFieldConflict;
                if (_manuallyResolvedConflicts.ContainsKey(citationFieldConflict.CitationConflict))
                {
                    conflict = _manuallyResolvedConflicts[citationFieldConflict.CitationConflict];
                }
                results.AddRange(CreateControls(conflict as IFieldedConflict, (conflict as CitationFieldConflict).CitationConflict));
            }
            else if (conflict is ArtifactFieldConflict)
            {
                ArtifactFieldConflict artifactFieldConflict = conflict as ArtifactFieldConflict;
                if (_manuallyResolvedConflicts.ContainsKey(artifactFieldConflict.ArtifactConflict))
                {
                    conflict = _manuallyResolvedConflicts[artifactFieldConflict.ArtifactConflict];
                }
                results.AddRange(CreateControls(conflict as IFieldedConflict, (conflict as ArtifactFieldConflict).ArtifactConflict));
            }

            // The person summary, built first, ends up last in the returned array.
            results.Reverse();
            return results.ToArray();
        }

        /// <summary>
        /// Creates one control for each field whose resolution is not None. Every control's Tag is
        /// a (parent conflict, field key) tuple, which the change handlers use to find where to
        /// record the user's choice.
        /// </summary>
        private IEnumerable<UserControl> CreateControls(IFieldedConflict fieldedConflict, Conflict parentConflict)
        {
            List<UserControl> results = new List<UserControl>();
            foreach (int field in fieldedConflict.Fields.Keys)
            {
                var fieldConflict = fieldedConflict.Fields[field];
                if (fieldConflict.ConflictResolutionType != ConflictResolutionType.None)
                {
                    UserControl newControl = null;
                    if (fieldConflict is FieldConflict<string>)
                    {
                        // For a citation, field key 4 is the one GetFieldName labels as the
                        // source. It holds source ids, so titles are looked up for both sides to
                        // show readable text.
                        if (parentConflict is CitationConflict && field == 4)
                        {
                            // This reads the _dataManager field rather than the property; it is
                            // set once the DataManager property has run, as it does when
                            // GetListViewItems builds citation items.
                            var ftmTitle = _dataManager.MasterSources.Get((SourceID)((FieldConflict<string>)fieldConflict).FtmField)?.Title;
                            var amtSource = base.View.AmtProject.Sources.FirstOrDefault(s => s.AmtId == ((FieldConflict<string>)fieldConflict).AmtField);
                            // If the Amt project has no source with that id, no control is made
                            // for this field.
                            if (amtSource != null)
                            {
                                var amtTitle = amtSource.Title;
                                FieldConflict<string> conflict = new FieldConflict<string>();
                                conflict.FtmField = ftmTitle;
                                conflict.AmtField = amtTitle;
                                // The substitute conflict carries titles for display only; its Tag
                                // still points at the real parent conflict and field key.
                                conflict.ConflictResolutionType = fieldConflict.ConflictResolutionType;
                                newControl = CreateCitationSourceConflictControl(conflict, GetFieldName(parentConflict, field));
                            }
                        }
                        else
                        {
                            newControl = CreateTextConflictControl((fieldConflict as FieldConflict<string>), GetFieldName(parentConflict, field));
                        }
                    }
                    else if (fieldConflict is FieldConflict<Note>)
                    {
                        // Only the Amt note is passed. CreateNoteControl takes the local side from
                        // the data store by note id and returns null for a non-numeric id.
                        newControl = CreateNoteControl((fieldConflict as FieldConflict<Note>).AmtField);
                    }
                    else if (fieldConflict is FieldConflict<Date>)
                    {
                        newControl = CreateDateConflictControl(fieldConflict as FieldConflict<Date>);
                    }
                    else if (fieldConflict is FieldConflict<FTM.Sync.Data.RelationshipNature>)
                    {
                        // Relationship nature fields get a merge text control titled from
                        // GetFieldName, with append turned off.
                        newControl = CreateRelationshipControl(fieldedConflict, field);
                        (newControl as MergeTextControl).Title = GetFieldName(parentConflict, field);
                        (newControl as MergeTextControl).AllowAppend = false;
                    }
                    if (newControl != null)
                    {
                        // Controls that could not be built, where newControl is still null, get no
                        // Tag and are not returned.
                        newControl.Tag = new Tuple<Conflict, int>(parentConflict, field);
                        results.Add(newControl);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Source version of CreateControls. It adds repository-name display for source field key 7
        /// and builds note controls that show both sides' text.
        /// </summary>
        private IEnumerable<UserControl> CreateSourceControls(IFieldedConflict fieldedConflict, Conflict parentConflict)
        {
            List<UserControl> results = new List<UserControl>();
            foreach (int field in fieldedConflict.Fields.Keys)
            {
                var fieldConflict = fieldedConflict.Fields[field];
                if (fieldConflict.ConflictResolutionType != ConflictResolutionType.None)
                {
                    UserControl newControl = null;
                    if (fieldConflict is FieldConflict<string>)
                    {
                        // Same citation source-title substitution as in CreateControls; this
                        // branch is reached only when a citation conflict is passed here.
                        if (parentConflict is CitationConflict && field == 4)
                        {
                            var ftmSource = _dataManager.MasterSources.Get((SourceID)((FieldConflict<string>)fieldConflict).FtmField).Title;

                            var amtSource = base.View.AmtProject?.Sources?.FirstOrDefault(s => s.AmtId == ((FieldConflict<string>)fieldConflict).AmtField);
                            if (amtSource != null)
                            {
                                var amtTitle = amtSource.Title;
                                FieldConflict<string> conflict = new FieldConflict<string>();
                                conflict.FtmField = ftmSource;
                                conflict.AmtField = amtTitle;
                                conflict.ConflictResolutionType = fieldConflict.ConflictResolutionType;
                                newControl = CreateCitationSourceConflictControl(conflict, GetFieldName(parentConflict, field));
                            }
                        }
                        else if (parentConflict is SourceConflict && field == 7)
                        {
                            // An invalid Ftm repository id displays the shared "none" text rather
                            // than being looked up.
                            var ftmRepository = ((RepositoryID)((FieldConflict<string>)fieldConflict).FtmField).IsValid ? _dataManager.Repositories.Get((RepositoryID)((FieldConflict<string>)fieldConflict).FtmField).Name : GlobalStrings.RepositoryNone;
                            var amtRepository = base.View.AmtProject?.Repositories?.FirstOrDefault(r => r.AmtId == ((FieldConflict<string>)fieldConflict).AmtField);
                            var amtRepositoryString = GlobalStrings.RepositoryNone;
                            // If no Amt repository matches, the "none" text is kept; unlike the
                            // citation case, a control is still created.
                            if (amtRepository != null)
                            {
                                amtRepositoryString = amtRepository.Name;
                            }
                            FieldConflict<string> conflict = new FieldConflict<string>() { FtmField = ftmRepository, AmtField = amtRepositoryString, ConflictResolutionType = fieldConflict.ConflictResolutionType };
                            newControl = CreateCitationSourceConflictControl(conflict, GetFieldName(parentConflict, field));
                        }
                        else
                        {
                            newControl = CreateTextConflictControl((fieldConflict as FieldConflict<string>), GetFieldName(parentConflict, field));
                        }
                    }
                    else if (fieldConflict is FieldConflict<Note>)
                    {
                        // Source notes show both texts through CreateSourceNoteControl, which
                        // always starts with the combine flag.
                        newControl = CreateSourceNoteControl(((FieldConflict<Note>)fieldConflict).FtmField, ((FieldConflict<Note>)fieldConflict).AmtField, parentConflict.FtmIdentity.ConflictResolution);
                    }
                    else if (fieldConflict is FieldConflict<Date>)
                    {
                        newControl = CreateDateConflictControl(fieldConflict as FieldConflict<Date>);
                    }
                    else if (fieldConflict is FieldConflict<FTM.Sync.Data.RelationshipNature>)
                    {
                        newControl = CreateRelationshipControl(fieldedConflict, field);
                        (newControl as MergeTextControl).Title = GetFieldName(parentConflict, field);
                        (newControl as MergeTextControl).AllowAppend = false;
                    }
                    if (newControl != null)
                    {
                        newControl.Tag = new Tuple<Conflict, int>(parentConflict, field);
                        results.Add(newControl);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Maps a numeric field key to a display label for each conflict type; keys with no mapping
        /// fall back to the literal "field".
        /// </summary>
        private static string GetFieldName(Conflict parentConflict, int field)
        {
            string name = "field";
            if (parentConflict is RepositoryConflict)
            {
                // Repository keys 0 to 3 and 5 have labels; key 4 and any others fall back to the
                // default.
                switch (field)
                {
                    case 2:
                        name = GlobalStrings.Address;
                        break;
                    case 1:
                        name = GlobalStrings.CallNumber;
                        break;
                    case 0:
                        name = GlobalStrings.Email.ToProper();
                        break;
                    case 3:
                        name = GlobalStrings.Name;
                        break;
                    case 5:
                        // The shared phone string is trimmed of a trailing colon so it reads as a
                        // title.
                        name = GlobalStrings.Phone.TrimEnd(':');
                        break;
                }
            }
            else if (parentConflict is SourceConflict)
            {
                switch (field)
                {
                    case 0:
                        name = GlobalStrings.AuthorOriginator;
                        break;
                    case 1:
                        name = GlobalStrings.CallNumber;
                        break;
                    case 2:
                        name = GlobalStrings.Notes;
                        break;
                    case 3:
                        name = GlobalStrings.Date;
                        break;
                    case 4:
                        name = GlobalStrings.Publisher;
                        break;
                    case 5:
                        name = GlobalStrings.PublisherLocation.ToProper();
                        break;
                    case 6:
                        name = GlobalStrings.TitleOfSource.ToProper();
                        break;
                    case 7:
                        name = GlobalStrings.SourceRepository;
                        break;
                }
            }
            else if (parentConflict is CitationConflict)
            {
                switch (field)
                {
                    case 1:
                        name = GlobalStrings.CitationText.ToProper();
                        break;
                    case 0:
                        name = GlobalStrings.CitationDetail.ToProper();
                        break;
                    case 2:
                        name = GlobalStrings.Notes;
                        break;
                    case 3:
                        name = GlobalStrings.WebAddress;
                        break;
                    case 4:
                        name = GlobalStrings.Source;
                        break;
                }
            }
            else if (parentConflict is ArtifactConflict)
            {
                switch ((ArtifactFieldConflict.ArtifactField)field)
                {
                    case ArtifactFieldConflict.ArtifactField.Name:
                        name = GlobalStrings.Name;
                        break;
                    case ArtifactFieldConflict.ArtifactField.Date:
                        name = GlobalStrings.Date;
                        break;
                    case ArtifactFieldConflict.ArtifactField.Description:
                        name = GlobalStrings.Description;
                        break;
                }
            }
            else if (parentConflict is RelationshipConflict)
            {
                switch ((RelationshipFieldConflict.RelationshipField)field)
                {
                    case RelationshipFieldConflict.RelationshipField.Nature:
                        // Nature and Role use literal English text rather than the shared strings.
                        name = "Nature";
                        break;
                    case RelationshipFieldConflict.RelationshipField.Preferred:
                        name = GlobalStrings.Preferred;
                        break;
                    case RelationshipFieldConflict.RelationshipField.Role:
                        name = "Role";
                        break;
                }
            }
            else if (parentConflict is WeblinkConflict)
            {
                switch ((WeblinkFieldConflict.WeblinkFields)field)
                {
                    case WeblinkFieldConflict.WeblinkFields.Name:
                        name = string.Format("{0} {1}", GlobalStrings.WebLink, GlobalStrings.Name);
                        break;
                    case WeblinkFieldConflict.WeblinkFields.Url:
                        name = string.Format("{0} {1}", GlobalStrings.WebLink, GlobalStrings.Url);
                        break;
                }
            }
            else if (parentConflict is FamilySearchConflict)
            {
                // Every field key of a FamilySearch conflict gets the same label.
                name = GlobalStrings.FamilySearchId;

            }
            return name;
        }

        /// <summary>
        /// Builds a fact merge control from the local fact and the incoming Amt fact. It returns
        /// null when the local fact is gone. The control's Tag is the FactConflict, and its option
        /// event resolves the fact straight away.
        /// </summary>
        internal UserControl CreateFactControl(FactConflict f, PersonID personID)
        {
            var existingFact = DataManager.Facts.Get((FactID)f.Ftm.Id);
            if (existingFact == null)
            {
                return null;
            }
            MergeFact mergeFact = new MergeFact();
            // Translator combines the existing fact with the Amt data to form the merged candidate
            // that the control shows.
            mergeFact.fact = Translator.Translate(existingFact, f.Amt);
            mergeFact.flag = Translator.Translate(f.Amt.ConflictResolution);
            var fileMergeFactCtrl = new FTM.Research.Views.FileMergeFactCtrl(existingFact, mergeFact, personID, false) { AllowAlternateCreation = false, Dock = DockStyle.Top, Tag = f, SyncConflict = true };
            fileMergeFactCtrl.mergeOptionChangedEvent += factControl_mergeOptionChangedEvent;
            return fileMergeFactCtrl;
        }

        internal UserControl CreateImageConflictControl(PersonImageConflict conflict, Image defaultImage)
        {
            // The sync service is taken from the root work item and used as a SyncManager to map
            // image ids to local media ids.
            var syncManager = this.WorkItem.RootWorkItem.Services.Get<ISyncService>() as SyncManager;
            var ftmMediaId = syncManager.GetMediaFtmId(conflict.Ftm.ImageId);
            // For the Ftm side, an image id with no mapping is used as-is; the Amt side has no
            // such fallback.
            if (string.IsNullOrEmpty(ftmMediaId))
            {
                ftmMediaId = conflict.Ftm.ImageId;
            }
            var amtMediaId = syncManager.GetMediaFtmId(conflict.Amt.ImageId);
            FileMergePictureCtrl ctrl = null;
            var existingMedium = DataManager.Media.Get((MediaID)ftmMediaId);
            // No control is built when the local image cannot be found, and GetConflicts then
            // skips it.
            if (existingMedium != null)
            {
                var amtMedium = (IMedia)null;
                // An unmapped Amt image leaves ImportMedia null, so only the local image is shown.
                if (!String.IsNullOrEmpty(amtMediaId))
                {
                    amtMedium = DataManager.Media.Get((MediaID)amtMediaId);
                }
                var newImage = new MergeCroppingImage() { HostMedia = existingMedium };
                var ftmRect = conflict.Ftm.ImageCropRect;
                // A missing crop rectangle becomes Rectangle.Empty on either side.
                newImage.HostCropRect = ftmRect == null ? Rectangle.Empty : new Rectangle(ftmRect.X, ftmRect.Y, ftmRect.Width, ftmRect.Height);
                newImage.ImportMedia = amtMedium;
                var amtRect = conflict.Amt.ImageCropRect;
                newImage.ImportCropRect = amtRect == null ? Rectangle.Empty : new Rectangle(amtRect.X, amtRect.Y, amtRect.Width, amtRect.Height);
                newImage.Flag = Translator.Translate(conflict.Amt.ConflictResolution);
                ctrl = new FileMergePictureCtrl(newImage, defaultImage);
                ctrl.MergePictureModified += noteControl_MergeImageModified;
            }
            return ctrl;
        }

        /// <summary>
        /// Records the user's picture choice. It finds the person conflict equal to the control's
        /// Tag and writes the flag to both sides of its image conflict, but only when the flag
        /// translates to AmtWins or FtmWins; any other flag leaves the earlier resolution.
        /// </summary>
        private void noteControl_MergeImageModified(object sender, EventArgs<IMergeImage> e)
        {
            var ctrl = sender as FileMergePictureCtrl;
            var controlTag = ctrl.Tag;
            if (controlTag is PersonConflict)
            {
                var conflict = (PersonConflict)controlTag;
                foreach (PersonConflict c in _conflictMgr.Conflicts.People)
                {
                    if (conflict.Equals(c))
                    {
                        var flag = Translator.Translate(ctrl.ResultImage.Flag);
                        if (ConflictResolutionType.AmtWins == flag || ConflictResolutionType.FtmWins == flag)
                        {
                            c.ImageConflict.Amt.ConflictResolution = flag;
                            c.ImageConflict.Ftm.ConflictResolution = flag;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a fact choice at once through ResolveFact. It matches on the Amt fact id and
        /// uses the found flag to leave both loops after the first match.
        /// </summary>
        private void factControl_mergeOptionChangedEvent(MergeDisplayItem mergeFact)
        {
            bool found = false;
            foreach (PersonConflict c in _conflictMgr.Conflicts.People)
            {
                foreach (FactConflict f in c.Facts)
                {
                    if ((FactID)f.Amt.Id == mergeFact.ResultFact.fact.ID)
                    {
                        this.ConflictMgr.ResolveFact(f, Translator.Translate(mergeFact.ResultFact.flag));
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Builds the merge control for a relationship nature field. The local nature comes from
        /// the data store for a relationship conflict, or from the child's link to the father or
        /// mother for a child conflict. Returns null when there is no usable relationship conflict.
        /// </summary>
        internal MergeTextControl CreateRelationshipControl(IFieldedConflict fieldConflict, int field)
        {
            int relationshipId = 0;
            MyFamily.Shared.Interfaces.RelationshipNature ftmNature = MyFamily.Shared.Interfaces.RelationshipNature.Unknown;
            RelationshipConflict rc = null;
            if (fieldConflict is RelationshipFieldConflict)
            {
                RelationshipFieldConflict rfc = (RelationshipFieldConflict)fieldConflict;
                // A non-numeric Ftm relationship id means the local relationship cannot be looked
                // up, so no control is made.
                if (!Int32.TryParse(rfc.RelationshipConflict.Ftm.Id, out relationshipId))
                {
                    return null;
                }

                ftmNature = DataManager.Relationships.Get((RelationshipID)relationshipId).Nature;
                rc = rfc.RelationshipConflict;
            }
            else if (fieldConflict is ChildFieldConflict)
            {
                ChildFieldConflict cfc = (ChildFieldConflict)fieldConflict;
                // A father role reads the child's relationship with the father; any other role
                // reads the relationship with the mother.
                ftmNature = cfc.ChildConflict.Amt.Role == Role.Father ? cfc.ChildConflict.Child.RelationshipWithFather.Nature : cfc.ChildConflict.Child.RelationshipWithMother.Nature;
                rc = cfc.ChildConflict;
            }
            if (rc == null)
            {
                return null;
            }
            MergeTextControl control = null;
            switch ((RelationshipFieldConflict.RelationshipField)field)
            {
                case RelationshipFieldConflict.RelationshipField.Nature:
                    // Both natures are formatted with the "n" format for display, and the field's
                    // current resolution sets the starting selection.
                    control = new MergeTextControl(RelationshipFormatInfo.Format("n", ftmNature), RelationshipFormatInfo.Format("n", Translator.Translate(rc.Amt.Nature)), Translator.Translate(fieldConflict.Fields[field].ConflictResolutionType));
                    break;
                case RelationshipFieldConflict.RelationshipField.Preferred:
                    break;
                case RelationshipFieldConflict.RelationshipField.Role:
                    break;
                default:
                    break;
            }
            control.Dock = DockStyle.Top;
            // Changes are routed to the same handler as text fields, which records them in
            // _manuallyResolvedConflicts.
            control.MergeTextModified += this.mergeTextControl_MergeTextModified;
            return control;
        }

        /// <summary>
        /// Creates a note merge control pairing the local note, looked up by numeric id, with the
        /// translated incoming note. Returns null when the id is not numeric. Research notes get a
        /// fixed title and cannot be appended.
        /// </summary>
        internal UserControl CreateNoteControl(Note note, bool isResearchNote = false)
        {
            int noteId = 0;
            if (!Int32.TryParse(note.Id, out noteId))
            {
                return null;
            }
            INote existingNote = DataManager.Notes.Get((NoteID)noteId);
            MergeNoteControl control = new MergeNoteControl(new MergeNote
            {
                Flag = Translator.Translate(note.ConflictResolution),
                HostNote = existingNote,
                ImportNote = Translator.Translate(note)
            })
            { Dock = DockStyle.Top };
            control.MergeNoteModified += noteControl_MergeNoteModified;
            if (isResearchNote)
            {
                control.AllowAppend = false;
                control.Title = GlobalStrings.ResearchNote;
            }
            return control;
        }

        /// <summary>
        /// Shows both source note texts. The Ftm note may be null, in which case null text is
        /// passed, but the Amt note must be present.
        /// </summary>
        internal UserControl CreateSourceNoteControl(Note ftmNote, Note amtNote, ConflictResolutionType resoulution)
        {
            MergeNote mergeNote = new MergeNote() { Flag = MergeFlag.SourceNotecombine, ImportNote = Translator.Translate(amtNote) };
            MergeNoteControl control = new MergeNoteControl(mergeNote, ftmNote?.Value, amtNote.Value)
                { Dock = DockStyle.Top };
            control.MergeNoteModified += noteControl_MergeNoteModified;
            return control;
        }

        /// <summary>
        /// Person note controls, tagged with a (PersonConflict, bool) tuple, write the chosen flag
        /// into the note or research note and stop at the first matching person.
        /// PrepareResultConflicts later acts on the note's append flags.
        /// </summary>
        private void noteControl_MergeNoteModified(object sender, EventArgs<MergeNote> e)
        {
            var ctrl = sender as MergeNoteControl;
            if (ctrl.Tag is Tuple<PersonConflict, bool>)
            {
                var conflict = (Tuple<PersonConflict, bool>)ctrl.Tag;
                foreach (PersonConflict c in _conflictMgr.Conflicts.People)
                {
                    if (conflict.Item1.Equals(c))
                    {
                        if (!conflict.Item2)
                        {
                            c.Person.Note.ConflictResolution = Translator.Translate(ctrl.ResultNote.Flag);
                        }
                        else
                        {
                            c.Person.ResearchNote.ConflictResolution = Translator.Translate(ctrl.ResultNote.Flag);
                        }
                        return;
                    }
                }
            }
            else if (ctrl.Tag is Tuple<Conflict, int>)
            {
                // manually resolved source note conflict we'll want to process the result like a text conflict field (there will be no control for it at this point.
                this.mergeTextControl_MergeTextModified(sender, EventArgs.Empty);
            }
        }

        private UserControl CreateDateConflictControl(FieldConflict<Date> dateConflict)
        {
            // Missing dates or values are shown as empty strings, and dates cannot be appended.
            MergeTextControl control = new MergeTextControl(dateConflict.FtmField?.Value?.ToString() ?? string.Empty, dateConflict.AmtField?.Value?.ToString() ?? string.Empty, Translator.Translate(dateConflict.ConflictResolutionType))
            { AllowAppend = false, Title = GlobalStrings.Date, Dock = DockStyle.Top };
            control.MergeTextModified += this.mergeTextControl_MergeTextModified;
            return control;
        }

        /// <summary>
        /// Used for displaying titles or names in place of raw ids; append is disabled because the
        /// values are only labels.
        /// </summary>
        internal UserControl CreateCitationSourceConflictControl(FieldConflict<string> textConflict, string title)
        {
            MergeTextControl control = new MergeTextControl(textConflict.FtmField, textConflict.AmtField, Translator.Translate(textConflict.ConflictResolutionType))
            { Title = title, Dock = DockStyle.Top, AllowAppend = false };
            control.MergeTextModified += mergeTextControl_MergeTextModified;
            return control;
        }

        /// <summary>
        /// Plain text field control; append is disabled here as well, so only one side can be
        /// chosen.
        /// </summary>
        internal UserControl CreateTextConflictControl(FieldConflict<string> textConflict, string title)
        {
            MergeTextControl control = new MergeTextControl(textConflict.FtmField, textConflict.AmtField, Translator.Translate(textConflict.ConflictResolutionType))
            { Title = title, Dock = DockStyle.Top, AllowAppend = false };
            control.MergeTextModified += mergeTextControl_MergeTextModified;
            return control;
        }

        /// <summary>
        /// Records a field choice from any merge text control tagged with (parent conflict, field
        /// key). If a manual entry already exists, only that field's resolution is updated.
        /// Otherwise a new wrapper of the matching type is built from the parent conflict, this
        /// field's resolution is set, and the wrapper is stored. Example: choosing the Amt side for
        /// a repository name stores a RepositoryFieldConflict whose name field holds the translated
        /// flag.
        /// </summary>
        private void mergeTextControl_MergeTextModified(object sender, EventArgs e)
        {
            var ctrl = sender as MergeTextControl;
            if (ctrl.Tag is Tuple<Conflict, int>)
            {
                var otherConflict = ctrl.Tag as Tuple<Conflict, int>;
                if (_manuallyResolvedConflicts.ContainsKey(otherConflict.Item1))
                {
                    IFieldedConflict manuallyResolvedConflict = _manuallyResolvedConflicts[otherConflict.Item1];
                    manuallyResolvedConflict.Fields[otherConflict.Item2].ConflictResolutionType = Translator.Translate(ctrl.ResultFlag);
                    // The wrapper is a reference already held in the dictionary, so this
                    // write-back stores the same object again.
                    _manuallyResolvedConflicts[otherConflict.Item1] = manuallyResolvedConflict;
                    return;
                }
                // Each conflict type maps to its own wrapper class; the wrapper's other fields
                // keep whatever resolutions its constructor gives them.
                IFieldedConflict conflict = null;
                if (otherConflict.Item1 is RepositoryConflict)
                {
                    conflict = new RepositoryFieldConflict(otherConflict.Item1 as RepositoryConflict);
                }
                else if (otherConflict.Item1 is SourceConflict)
                {
                    conflict = new SourceFieldConflict(otherConflict.Item1 as SourceConflict);
                }
                else if (otherConflict.Item1 is CitationConflict)
                {
                    conflict = new CitationFieldConflict(otherConflict.Item1 as CitationConflict);
                }
                else if (otherConflict.Item1 is ArtifactConflict)
                {
                    conflict = new ArtifactFieldConflict(otherConflict.Item1 as ArtifactConflict);
                }
                else if (otherConflict.Item1 is ChildConflict)
                {
                    conflict = new ChildFieldConflict(otherConflict.Item1 as ChildConflict);
                }
                else if (otherConflict.Item1 is RelationshipConflict)
                {
                    conflict = new RelationshipFieldConflict(otherConflict.Item1 as RelationshipConflict);
                }
                else if (otherConflict.Item1 is WeblinkConflict)
                {
                    conflict = new WeblinkFieldConflict(otherConflict.Item1 as WeblinkConflict);
                }
                else if (otherConflict.Item1 is FamilySearchConflict)
                {
                    conflict = new FamilySearchFieldConflict(otherConflict.Item1 as FamilySearchConflict);
                }
                conflict.Fields[otherConflict.Item2].ConflictResolutionType = Translator.Translate(ctrl.ResultFlag);
                // Add is reached only when the key is absent, because an existing key returned
                // earlier.
                _manuallyResolvedConflicts.Add(otherConflict.Item1, conflict);
            }
        }
    }
}
