/*
 * Holds the conflict collection from a sync or compare and does two jobs with it. InitConflicts
 * applies one chosen resolution across the person, repository, source and artifact conflicts, and
 * ResolveConflict sets the matching Update/None operations on both sides. AmtProject and
 * FtmProject lazily split the collection into two Project objects, one per side, built from
 * whatever resolutions are set at the first read. Conflicts must be assigned before either project
 * is read or InitConflicts runs. Both projects are cached after the split, so later resolution
 * changes are not reflected in them.
 */
using System.Linq;
using MyFamily.Shared.Interfaces;
using FTM.Sync.Data;
using Date = FTM.Sync.Data.Date;
using MyFamilyShared = MyFamily.Shared;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    class ConflictManager
    {
        /// <summary>
        /// Used to reload a note's current text from FTM when a note conflict resolves to the left
        /// side.
        /// </summary>
        IDataService _dataManager;
        /// <summary>
        /// Both projects are created together by SplitConflicts, so a null here means the split has
        /// not happened yet.
        /// </summary>
        Project _amtProject;
        Project _ftmProject;
        public ConflictCollection Conflicts { get; set; }

        public ConflictManager(IDataService dataService)
        {
            _dataManager = dataService;
        }

        public Project AmtProject
        {
            get
            {
                // The first read of either project runs the split, which fills both, so the other
                // getter then returns the cached object.
                if (_amtProject == null)
                {
                    SplitConflicts();
                }
                return _amtProject;
            }
        }

        public Project FtmProject
        {
            get
            {
                if (_ftmProject == null)
                {
                    SplitConflicts();
                }
                return _ftmProject;
            }
        }

        /// <summary>
        /// For each person conflict this makes two new Person objects carrying the merged person's
        /// ids, sex, notes and FamilySearch link. It adjusts the note and link per resolution,
        /// applies the image choice, appends the Amt and Ftm sides of facts, citations and
        /// relationships, and adds each person to its own project. Repositories, sources and
        /// artifacts are then paired the same way. A null Conflicts throws at the first loop.
        /// </summary>
        private void SplitConflicts()
        {
            _amtProject = new Project();
            _ftmProject = new Project();

            ConflictCollection collection = Conflicts;
            foreach (PersonConflict conflict in collection.People)
            {
                Person amtPerson = new Person();
                Person ftmPerson = new Person();

                // These are reference assignments, so both persons share the same Note,
                // ResearchNote and FamilySearch objects. Setting Operation or Value on one side
                // below changes it for both, and only assigning null detaches a side.
                amtPerson.AmtId = ftmPerson.AmtId = conflict.Person.AmtId;
                amtPerson.ClientId = ftmPerson.ClientId = conflict.Person.ClientId;
                amtPerson.Id = ftmPerson.Id = conflict.Person.Id;
                amtPerson.ImageId = ftmPerson.ImageId = conflict.Person.ImageId;
                amtPerson.Operation = ftmPerson.Operation = conflict.Person.Operation;
                amtPerson.Sex = ftmPerson.Sex = conflict.Person.Sex;
                amtPerson.Note = ftmPerson.Note = conflict.Person.Note;
                amtPerson.ResearchNote = ftmPerson.ResearchNote = conflict.Person.ResearchNote;
                amtPerson.FamilySearch = ftmPerson.FamilySearch = conflict.Person.FamilySearch;
                
                if (conflict.Person.FamilySearch != null)
                {
                    // UseLeft keeps the Ftm link: the shared object is marked Update, given the
                    // Ftm id and removed from the Amt person. UseRight mirrors this with the Amt
                    // id. Any other resolution leaves both persons pointing at the unchanged
                    // object.
                    if (conflict.Person.FamilySearch.ConflictResolution ==
                        ConflictResolutionType.UseLeft)
                    {
                        ftmPerson.FamilySearch.Operation = OperationType.Update;
                        ftmPerson.FamilySearch.FamilySearchId = conflict.FamilySearch.Ftm.FamilySearchId;
                        amtPerson.FamilySearch = null;
                    }
                    else if (conflict.Person.FamilySearch.ConflictResolution ==
                             ConflictResolutionType.UseRight)
                    {
                        amtPerson.FamilySearch.Operation = OperationType.Update;
                        amtPerson.FamilySearch.FamilySearchId = conflict.FamilySearch.Amt.FamilySearchId;
                        ftmPerson.FamilySearch = null;
                    }
                }
                if (conflict.Person.Note != null)
                {
                    if (conflict.Person.Note.ConflictResolution == ConflictResolutionType.UseLeft)
                    {
                        // The note Id is a string. If it does not parse, TryParse leaves id at 0
                        // and note 0 is looked up. The Ftm side then carries the text read from
                        // the data service.
                        int id = 0;
                        int.TryParse(ftmPerson.Note.Id, out id);
                        ftmPerson.Note.Operation = OperationType.Update;
                        ftmPerson.Note.Value = _dataManager.Notes.Get((NoteID)id).Text;
                        amtPerson.Note = null;
                    }
                    else if (conflict.Person.Note.ConflictResolution == ConflictResolutionType.UseRight)
                    {
                        amtPerson.Note.Operation = OperationType.Update;
                        ftmPerson.Note = null;
                    }
                }
                if (conflict.Person.ResearchNote != null)
                {
                    // Research notes also take this branch for UseNonBlank, which the plain note
                    // above does not.
                    if (conflict.Person.ResearchNote.ConflictResolution ==
                        ConflictResolutionType.UseLeft || conflict.Person.ResearchNote.ConflictResolution ==
                        ConflictResolutionType.UseNonBlank)
                    {
                        int id = 0;
                        int.TryParse(ftmPerson.ResearchNote.Id, out id);
                        ftmPerson.ResearchNote.Operation = OperationType.Update;
                        ftmPerson.ResearchNote.Value = _dataManager.Notes.Get((NoteID)id).Text;
                        amtPerson.ResearchNote = null;
                    }
                    else if (conflict.Person.ResearchNote.ConflictResolution ==
                             ConflictResolutionType.UseRight)
                    {
                        amtPerson.ResearchNote.Operation = OperationType.Update;
                        ftmPerson.ResearchNote = null;
                    }
                }

                // The image choice is read from the Amt side's resolution only. UseLeft takes the
                // Ftm image and UseRight the Amt image. Both persons get the same image id, and
                // its crop rect is added to each project's CropRects.
                if (conflict.ImageConflict != null)
                {
                    if (conflict.ImageConflict.Amt.ConflictResolution == ConflictResolutionType.UseLeft)
                    {
                       SetPersonImageIdAndCropRectsFromConflict(amtPerson, _amtProject, conflict.ImageConflict.Ftm);
                       SetPersonImageIdAndCropRectsFromConflict(ftmPerson, _ftmProject, conflict.ImageConflict.Ftm);
                    }
                    else if (conflict.ImageConflict.Amt.ConflictResolution == ConflictResolutionType.UseRight)
                    {
                        SetPersonImageIdAndCropRectsFromConflict(amtPerson, _amtProject, conflict.ImageConflict.Amt);
                        SetPersonImageIdAndCropRectsFromConflict(ftmPerson, _ftmProject, conflict.ImageConflict.Amt);
                    }
                }

                /////////////////////////////FACTS///////////////////////////////
                foreach (FactConflict factConflict in conflict.Facts)
                {
                    // Facts are not cleared first; each FactConflict appends one entry to each
                    // side in the same order.
                    amtPerson.Facts.Add(factConflict.Amt);
                    ftmPerson.Facts.Add(factConflict.Ftm);
                }

                ////////////////////////////CITATIONS///////////////////////////////
                ftmPerson.Citations.Clear();
                // Citations and relationships are cleared before appending, so each person's lists
                // hold only the conflict's paired sides.
                amtPerson.Citations.Clear();
                foreach (CitationConflict citationConflict in conflict.Citations)
                {
                    amtPerson.Citations.Add(citationConflict.Amt);
                    ftmPerson.Citations.Add(citationConflict.Ftm);
                }

                //////////////////////////RELATIONSHIP//////////////////////////////
                amtPerson.Relationships.Clear();
                ftmPerson.Relationships.Clear();
                foreach (RelationshipConflict relationshipConflict in conflict.Relationships)
                {
                    amtPerson.Relationships.Add(relationshipConflict.Amt);
                    ftmPerson.Relationships.Add(relationshipConflict.Ftm);
                }

                _amtProject.People.Add(amtPerson);
                _ftmProject.People.Add(ftmPerson);
            }

            ////////////////////////////REPOSITORIES///////////////////////////////
            foreach (RepositoryConflict repositoryConflict in collection.Repositories)
            {
                // Non-person records are added straight from their conflict pairs, with no
                // resolution handling during the split.
                _amtProject.Repositories.Add(repositoryConflict.Amt);
                _ftmProject.Repositories.Add(repositoryConflict.Ftm);
            }

            foreach (SourceConflict sourceConflict in collection.Sources)
            {
                _amtProject.Sources.Add(sourceConflict.Amt);
                _ftmProject.Sources.Add(sourceConflict.Ftm);
            }

            foreach (ArtifactConflict artifactConflict in collection.Artifacts)
            {
                _amtProject.Artifacts.Add(artifactConflict.Amt);
                _ftmProject.Artifacts.Add(artifactConflict.Ftm);
            }
        }

        /// <summary>
        /// Copies the chosen image id onto the person and records its crop rect in the given
        /// project. A null image leaves the person's copied ImageId unchanged.
        /// </summary>
        private void SetPersonImageIdAndCropRectsFromConflict(Person person, Project project, PersonImage personImage)
        {
            // The person may not have a person image
            if (personImage == null)
            {
                return;
            }

            person.ImageId = personImage.ImageId;

            // The person may not have crop rects if there is no image associated with this person
            if (personImage.ImageCropRect != null)
            {
                project.CropRects.Add(personImage.ImageCropRect);
            }
        }

        /// <summary>
        /// Applies one resolution across the collection. Notes and FamilySearch links are only
        /// touched when they already hold a resolution other than None, and citations with a
        /// self-closing Amt side are skipped. A shared fact can also resolve another person's
        /// matching fact conflict through ResolveFact.
        /// </summary>
        public void InitConflicts(ConflictResolutionType resolutionType)
        {
            // This list spans all people in the run, not one person. The first relationship with a
            // given FTM family id is recorded, and later ones with the same id are hidden. Null or
            // empty ids are never recorded and never cause hiding.
            System.Collections.Generic.List<string> usedFtmSpouseRelationships = new System.Collections.Generic.List<string>();
            foreach (PersonConflict personConflict in Conflicts.People)
            {
                foreach (FactConflict factConflict in personConflict.Facts)
                {
                    ResolveFact(factConflict, resolutionType);
                }

                foreach (CitationConflict citationConflict in personConflict.Citations)
                {
                    ResolveCitation(citationConflict, resolutionType);
                }

                foreach (RelationshipConflict relationshipConflict in personConflict.Relationships)
                {
                    // Hidden relationships are still resolved; HideFromUser only flags them.
                    ResolveRelationship(relationshipConflict, resolutionType);

                    //This whole hack is to resolve multiple spouse relationships of the 
                    // same person. The baseline compare in FTM shows all relationships, 
                    // but we must keep the spouse relationship count the same.
                    if (usedFtmSpouseRelationships.Contains(relationshipConflict.FtmFamilyId))
                        relationshipConflict.HideFromUser = true;
                    else if(!string.IsNullOrEmpty(relationshipConflict.FtmFamilyId))
                        usedFtmSpouseRelationships.Add(relationshipConflict.FtmFamilyId);
                }

                foreach (WeblinkConflict weblinkConflict in personConflict.Weblinks)
                {
                    ResolveWeblink(weblinkConflict, resolutionType);
                }

                // Notes and FamilySearch links still at None stay None, so only items already
                // marked as conflicting take the new resolution.
                if (personConflict.Person.Note != null)
                    if (personConflict.Person.Note.ConflictResolution != ConflictResolutionType.None)
                        ResolveNote(personConflict.Person.Note, resolutionType);

                if (personConflict.Person.FamilySearch != null)
                    if (personConflict.Person.FamilySearch.ConflictResolution != ConflictResolutionType.None)
                        ResolveFamilySearch(personConflict.Person.FamilySearch, resolutionType);


                if (personConflict.ImageConflict != null)
                {
                    ResolveImage(personConflict.ImageConflict, resolutionType);
                }
            }

            foreach (RepositoryConflict repositoryConflict in Conflicts.Repositories)
            {
                ResolveRepository(repositoryConflict, resolutionType);
            }

            foreach (SourceConflict sourceConflict in Conflicts.Sources)
            {
                ResolveSource(sourceConflict, resolutionType);
            }

            foreach (ArtifactConflict artifactConflict in Conflicts.Artifacts)
            {
                ResolveArtifact(artifactConflict, resolutionType);
            }
        }

        private void ResolveWeblink(WeblinkConflict weblink, ConflictResolutionType resolutionType)
        {
            ResolveConflict(weblink, resolutionType);
        }

        /// <summary>
        /// Unlike ResolveConflict, this stores only the resolution and leaves operations alone.
        /// </summary>
        private void ResolveFamilySearch(FamilySearch fs, ConflictResolutionType resolutionType)
        {
            if (fs != null)
                fs.ConflictResolution = resolutionType;
        }

        private void ResolveImage(PersonImageConflict conflict, ConflictResolutionType resolutionType)
        {
            ResolveConflict(conflict, resolutionType);
        }

        /// <summary>
        /// As with FamilySearch, only the resolution is stored; operations are not changed.
        /// </summary>
        private void ResolveNote(Note note, ConflictResolutionType resolutionType)
        {
            if (note != null)
                note.ConflictResolution = resolutionType;
        }

        private void ResolveArtifact(ArtifactConflict artifactConflict, ConflictResolutionType resolutionType)
        {
            ResolveConflict(artifactConflict, resolutionType);
        }

        private void ResolveSource(SourceConflict source, ConflictResolutionType resolutionType)
        {
            ResolveConflict(source, resolutionType);
        }

        private void ResolveRepository(RepositoryConflict repository, ConflictResolutionType resolutionType)
        {
            ResolveConflict(repository, resolutionType);
        }

        private void ResolveRelationship(RelationshipConflict relationship, ConflictResolutionType resolutionType)
        {
            ResolveConflict(relationship, resolutionType);
        }

        /// <summary>
        /// Self-closing citations keep whatever resolution they already had.
        /// </summary>
        private void ResolveCitation(CitationConflict citation, ConflictResolutionType resolutionType)
        {
            if (citation.Amt.IsSelfClosing)
            {
                return;
            }
            ResolveConflict(citation, resolutionType);
        }

        /// <summary>
        /// Looks up the FTM fact by the conflict's Ftm id and translates the Amt side against its
        /// type. The conflict is resolved only when the FTM fact exists and the translation is
        /// non-null. For a shared fact type, the matching conflict elsewhere is resolved even when
        /// the translation is null. Null conflicts or null Ftm sides are ignored.
        /// </summary>
        public void ResolveFact(FactConflict fact, ConflictResolutionType resolutionType)
        {
            if (fact != null && fact.Ftm != null)
            {
                IFact ftmFact = _dataManager.Facts.Get((FactID)fact.Ftm.Id);
                IFact translatedAmtFact = Translator.Translate(ftmFact, fact.Amt);
                if (ftmFact != null)
                {
                    if (translatedAmtFact != null)
                    {
                        ResolveConflict(fact, resolutionType);
                    }

                    // If the FTM fact is a shared fact then we must resolve the matching conflict as well.
                    if (ftmFact.Type != null && (ftmFact.Type.Info & FactTypeFlags.SharedFact) == FactTypeFlags.SharedFact)
                    {
                        ResolveSharedFactConflict(fact, ftmFact.ID, resolutionType);
                    }
                }
            }
        }

        /// <summary>
        /// Searches people in order and stops at the first other fact conflict whose Ftm id equals
        /// ftmFactID, so at most one partner is resolved. The passed conflict is skipped by
        /// reference.
        /// </summary>
        private void ResolveSharedFactConflict(FactConflict fact, FactID ftmFactID, ConflictResolutionType resolutionType)
        {
            foreach(var personConflict in Conflicts.People)
            {
                bool factFound = false;
                foreach(var personFactConflict in personConflict.Facts)
                {
                    if(personFactConflict != fact)
                    {
                        if((FactID)personFactConflict.Ftm.Id == ftmFactID)
                        {
                            ResolveConflict(personFactConflict, resolutionType);
                            factFound = true;
                            break;
                        }
                    }
                }

                if (factFound)
                    break;
            }
        }

        /// <summary>
        /// Stores the resolution on both identities and marks both Update, then clears one side's
        /// operation: UseLeft sets Amt to None and UseRight sets Ftm to None. For example, UseRight
        /// leaves Amt at Update and Ftm at None.
        /// </summary>
        public void ResolveConflict(Conflict conflict, ConflictResolutionType conflictResolutionType)
        {
            conflict.AmtIdentity.ConflictResolution = conflictResolutionType;
            conflict.FtmIdentity.ConflictResolution = conflictResolutionType;
            conflict.AmtIdentity.Operation = OperationType.Update;
            conflict.FtmIdentity.Operation = OperationType.Update;

            //apply exact conflict resolution
            if (conflictResolutionType == ConflictResolutionType.UseLeft)
            {
                conflict.AmtIdentity.Operation = OperationType.None;
            }
            else if (conflictResolutionType == ConflictResolutionType.UseRight)
            {
                conflict.FtmIdentity.Operation = OperationType.None;
            }

            //apply any new resolutions for sync
            if (Conflicts.IsSyncConflict)
            {
                //apply use older date
                if (conflictResolutionType == ConflictResolutionType.UseOlder)
                {
                    conflict.FtmIdentity.Operation = OperationType.None;
                    conflict.AmtIdentity.ConflictResolution = ConflictResolutionType.UseRight;
                    conflict.FtmIdentity.ConflictResolution = ConflictResolutionType.UseRight;
                }
                else if (conflictResolutionType == ConflictResolutionType.UseNewest)
                {
                    conflict.AmtIdentity.Operation = OperationType.None;
                    conflict.AmtIdentity.ConflictResolution = ConflictResolutionType.UseLeft;
                    conflict.FtmIdentity.ConflictResolution = ConflictResolutionType.UseLeft;
                }
            }
        }
    }
}
