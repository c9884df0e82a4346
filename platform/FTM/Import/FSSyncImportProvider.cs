/*
 * Copies a downloaded FamilySearch project into the database inside one transaction, in three
 * passes. The first pass turns the distinct source texts into master sources. The second turns
 * persons into people with a name, sex, FamilySearch ID and their facts. The third turns families
 * into relationships with children. Each pass reads what an earlier pass stored in _sources or
 * _people, so the passes must run in this order. Progress goes through the base class counters and
 * the two processing events, and an imported root person becomes the home and current person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FTM.Data.DB;
using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Sync.ATM3;
using FTM.Sync.Data;
using Date = MyFamily.Shared.Date;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Import
{
    /// <summary>
    /// Writes a tree downloaded from FamilySearch (a Project) into a new tree: the sources, the people with their
    /// names, sex, facts and a FamilySearch link fact holding their FamilySearch ID, and the families with their children.
    /// The project's root person becomes the home person.
    /// </summary>
    public class FSSyncImportProvider : ImportProvider
    {
        private readonly Project _project;
        /// <summary>
        /// Source text mapped to the master source ID made for it; filled before any person,
        /// because each person's citations index it directly.
        /// </summary>
        private readonly Dictionary<string, int> _sources = new Dictionary<string, int>();
        /// <summary>
        /// FamilySearch person ID mapped to the person made for it, read by Find when families are
        /// linked.
        /// </summary>
        private readonly Dictionary<string, IDbPerson> _people = new Dictionary<string, IDbPerson>();
        private ImportDbWrapper _wrapper;

        public FSSyncImportProvider(FTM.Sync.Manager.SyncManager syncManager, Guid projectId, Project project, string dbFile)
            : base(project?.RootPerson ?? dbFile)
        {
            _project = project;
            ImportSource = ImportSource.CollectionDownload;
            DatabaseFilename = dbFile;
        }

        public event EventHandler<ProcessEventArgs> ProcessingStepChanged;

        public event EventHandler<ProcessEventArgs> ProcessingTextChanged;

        /// <summary>Ends a cancelled or failed import.</summary>
        public void Cleanup()
        {
            // Passing false makes the base class close the log as well.
            Cleanup(false);
        }

        public override ImportPreviewInfo GetImportPreviewInfo()
        {
            return new ImportPreviewInfo { Title = string.Format(ImportStrings.ImportTitle, GlobalStrings.FamilySearchTree), Maximum = 100 };
        }

        protected override bool Import(CancellationToken cancellationToken)
        {
            // A missing project or one without persons fails at once with a critical error, before
            // the database is touched.
            if (_project == null || _project.Persons.Count == 0)
            {
                CriticalError = ImportStrings.ImportFailedUnknownErrorWarning;
                return false;
            }

            _wrapper = new ImportDbWrapper(Db);
            // Distinct keeps a source text shared by several persons to one master source.
            var sources = _project.Persons.SelectMany(p => p.Sources).Distinct().ToList();
            // The step total equals the records Each will report: 3 sources, 10 persons and 4
            // families give 17.
            ProcessingStepChanged?.Invoke(this, new ProcessEventArgs(GlobalStrings.DownloadingDataFromFamilySearch, sources.Count + _project.Persons.Count + _project.Families.Count));
            using (var transaction = Db.BeginTransaction(true))
            {
                // The && chain stops at the first pass that is cancelled, and Import then returns
                // before Commit, so a cancelled import never reaches it.
                bool done = Each(sources, s => { _sources[s] = Db.DbSourceManager.CreateMasterSource(s, 0); OnSource(); }, cancellationToken)
                    && Each(_project.Persons, ImportPerson, cancellationToken)
                    && Each(_project.Families, ImportFamily, cancellationToken);
                if (!done)
                {
                    return false;
                }

                transaction.Commit();
            }

            // The root is looked up among the people already imported; a root ID that no imported
            // person has leaves HomePersonId unchanged.
            if (_project.RootPerson != null && _people.TryGetValue(_project.RootPerson, out var root))
            {
                HomePersonId = CurrentPersonId = root.ID;
            }

            ProcessingTextChanged?.Invoke(this, new ProcessEventArgs(GlobalStrings.ValidatingData));
            return true;
        }

        private void ImportPerson(ProjectPerson online)
        {
            var person = Db.DbPersonManager.CreatePerson(0, Guid.Empty);
            _people[online.Id] = person;
            // The name is in "given /surname/" form. Trim drops the leading space when GivenName
            // is null, so surname "Smith" alone gives "/Smith/".
            var name = _wrapper.CreatePreferredFact(person, FactTypeID.Name, ((online.GivenName ?? string.Empty) + " /" + online.Surname + "/").Trim());
            person.SetFactPreferred(name);
            person.SetFactPreferred(_wrapper.CreatePreferredFact(person, FactTypeID.Gender, Utils.TranslateSex(online.Sex).ToString("D")));
            person.SetFactPreferred(_wrapper.CreatePreferredFact(person, FactTypeID.FamilySearchID, online.Id));
            // Only the first fact of each type in online.Facts is made preferred; later facts of
            // that type are still added.
            var preferred = new HashSet<FactTypeID>();
            foreach (var fact in online.Facts)
            {
                var dbFact = Db.DbFactManager.CreateFact(person, fact.Type);
                dbFact.Text = string.IsNullOrWhiteSpace(fact.Text) ? null : fact.Text.Trim();
                // A date that the parser cannot encode is kept as its trimmed text.
                dbFact.Date = string.IsNullOrWhiteSpace(fact.Date) ? null : DateExtensions.EncodeDate(Date.Parse(fact.Date, out _)) ?? fact.Date.Trim();
                if (!string.IsNullOrWhiteSpace(fact.Place))
                {
                    _wrapper.CreateOrGetPlace(dbFact, fact.Place, null);
                }

                _wrapper.Save(dbFact);
                if (preferred.Add(fact.Type))
                {
                    person.SetFactPreferred(dbFact);
                }
            }

            foreach (var source in online.Sources)
            {
                // All of a person's sources are cited on the name fact. Each one is already in
                // _sources, because the source pass gathered them from every person.
                Db.DbSourceManager.CreateCitation(_sources[source], null, TableID.FACT, name.ID);
            }

            person.Save();
            OnIndividual();
        }

        private void ImportFamily(ProjectFamily family)
        {
            var father = Find(family.FatherId, "HUSB");
            var mother = Find(family.MotherId, "WIFE");
            var couple = Db.DbRelationshipManager.CreateRelationship(father, mother);
            // A partner keeps as preferred the first relationship it was given, so across several
            // families the earliest one imported wins.
            foreach (var partner in new[] { father, mother }.Where(p => p != null && p.PreferredRelationship == null))
            {
                partner.PreferredRelationship = couple;
                partner.Save();
            }

            foreach (var child in family.ChildIds.Select(id => Find(id, "CHIL")).Where(c => c != null))
            {
                var link = couple.CreateChildRelationship(child);
                // The same first-wins rule applies to a child's preferred parents.
                if (child.PreferredChildRelationship == null)
                {
                    child.PreferredChildRelationship = link;
                    child.Save();
                }
            }

            OnFamily();
        }

        private IDbPerson Find(string id, string tag)
        {
            if (id == null)
            {
                return null;
            }

            if (!_people.TryGetValue(id, out var person))
            {
                OnError(string.Format(ImportStrings.LogMissingRecord, 0, tag, id));
            }

            return person;
        }
    }
}
