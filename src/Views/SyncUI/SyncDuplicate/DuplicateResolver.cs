using System;
using System.Collections.Generic;
using System.Linq;

using FTM.Sync.Data;
using FTM.Sync.Manager;

namespace FTM.UI.PlanModule.Views.SyncUI.SyncDuplicate
{
    /// <summary>
    /// Resolving duplicate is done by finding similar characteristics.
    /// Every matched duplicate will matched with amt-relation.
    /// The magic of this class depends heavily on SyncManager.
    /// SyncManager APIs are used for getting/converting/manipulating data during the process.
    /// </summary>
    public class DuplicateResolver
    {
        /// <summary>
        /// Make duplicate fix
        /// </summary>
        /// <param name="syncManager">Resolver needs manager for getting convertion data</param>
        public DuplicateResolver(SyncManager syncManager)
        {
            _syncManager = syncManager;
        }

        private readonly SyncManager _syncManager;

        /// <summary>
        /// The ordering matters. Repositories and sources are mapped first, because citation
        /// equality checks source ids through the sync manager. New people are coupled next, and
        /// the people coupled there are passed on so the second pass skips them.
        /// </summary>
        public void FixDuplicate(Project ftmChanges, Project onlineChanges)
        {
            // people should be processed last
            FixProjectDuplicate(ftmChanges, onlineChanges);
            FixNotNewPeopleDuplicate(ftmChanges, onlineChanges, FixNewPeopleDuplicate(ftmChanges, onlineChanges));
        }

        private void FixProjectDuplicate(Project ftmChanges, Project onlineChanges)
        {
            if (ftmChanges?.Repositories != null && onlineChanges?.Repositories != null)
            {
                var map = new Dictionary<string, string>();

                // careful! source and repository can't be null here. No checks!
                PrepareIdentityForMapping(map, ftmChanges?.Repositories, onlineChanges?.Repositories, GetRepositoreId);

                // The map is imported even when it is empty.
                _syncManager.ImportRepositoryMapping(map, DateTime.UtcNow, DateTime.UtcNow);
            }

            if (ftmChanges?.Sources != null && onlineChanges?.Sources != null)
            {
                var map = new Dictionary<string, string>();
                PrepareIdentityForMapping(map, ftmChanges?.Sources, onlineChanges?.Sources, GetSourceId);

                _syncManager.ImportSourceMapping(map, DateTime.UtcNow, DateTime.UtcNow);
            }
        }

        private Tuple<List<Person>, List<Person>> FixNewPeopleDuplicate(Project ftmChanges, Project onlineChanges)
        {
            var ftmCoupled = new List<Person>(); // coupled persons from ftm
            var amtCoupled = new List<Person>(); // coupled persons from amt

            if (ftmChanges?.People != null && onlineChanges?.People != null)
            {
                var personMap = new Dictionary<string, string>();

                var factMap = new Dictionary<string, string>();
                var citationMap = new Dictionary<string, string>();

                // Find new people and put amtId
                foreach (Person ftmPerson in ftmChanges.People)
                {
                    // Pay attention to new people only
                    if ((ftmPerson.Operation != OperationType.FM_INSERT) || ftmCoupled.Contains(ftmPerson)) { continue; }

                    foreach (Person amtPerson in onlineChanges.People)
                    {
                        // Don't do double check
                        if ((amtPerson.Operation != OperationType.FM_INSERT) || amtCoupled.Contains(amtPerson) ||
                            !string.IsNullOrEmpty(ftmPerson.AmtId) || !string.IsNullOrEmpty(amtPerson.Id)) { continue; }

                        var ftmComparablePerson = new SyncComparablePerson(ftmPerson, _syncManager);
                        var amtComparablePerson = new SyncComparablePerson(amtPerson, _syncManager);

                        // Comparing person basic info
                        if (!ftmComparablePerson.IsEqualByFacts(amtComparablePerson)) { continue; }
                        // Facts match, so relations are compared next. The ftm Id is paired with
                        // the online person's AmtId.
                        if (!new SyncRelationsComporator(_syncManager).IsEqual(ftmPerson.Id, amtPerson.AmtId, ftmChanges.People, onlineChanges.People)) { continue; }

                        // Check if it is coupled already
                        if (personMap.ContainsKey(ftmPerson.Id)) { continue; }

                        // Check if it is amt coupled with some other ftm persons
                        string ftmPersonAmtId = _syncManager.GetPersonAmtId(ftmPerson.Id);
                        // Both people must be unmapped in the sync manager's stored mapping as
                        // well, so neither one can be linked twice.
                        long amtPersonFtmId = _syncManager.GetPersonFtmId(amtPerson.AmtId);

                        if ((string.IsNullOrEmpty(ftmPersonAmtId)) && (amtPersonFtmId == 0))
                        {
                            // Each side takes the other's id, so later sync steps see a single
                            // linked record rather than two inserts.
                            ftmPerson.AmtId = amtPerson.AmtId;
                            amtPerson.Id = ftmPerson.Id;
                            amtPerson.ClientId = ftmPerson.ClientId;

                            if (ftmPerson.Note != null && amtPerson.Note != null && ComparisonUtils.AreValuesEqual(ftmPerson.Note.Value, amtPerson.Note.Value))
                            {
                                ftmPerson.Note.AmtId = amtPerson.Note.AmtId;
                            }

                            // set this operations, data is coupled and doesn't need futur processing
                            ftmPerson.Operation = OperationType.FM_UPDATE;
                            amtPerson.Operation = OperationType.FM_UPDATE;

                            // map
                            personMap.Add(ftmPerson.Id, amtPerson.AmtId);
                            ftmCoupled.Add(ftmPerson);
                            amtCoupled.Add(amtPerson);

                            // coupling may contain sub-facts. Prepare for mapping
                            PrepareIdentityForMapping(factMap, ftmPerson?.Facts, amtPerson?.Facts, GetFactId);
                            // coupling may contains citations. Prepare for mapping
                            PrepareIdentityForMapping(citationMap, ftmPerson?.Citations, amtPerson?.Citations, GetCitationId);

                            // Each ftm person couples with at most one online person.
                            break;
                        }
                    }
                }

                _syncManager.ImportPersonAndFactMapping(personMap, factMap, DateTime.UtcNow, DateTime.UtcNow);
                // The first argument is passed as null, so only the citation map is imported here.
                _syncManager.ImportCitationsMapping(null, citationMap, DateTime.UtcNow, DateTime.UtcNow);
            }

            return Tuple.Create(ftmCoupled, amtCoupled);
        }

        private void FixNotNewPeopleDuplicate(Project ftmChanges, Project onlineChanges, Tuple<List<Person>, List<Person>> coupledLists)
        {
            // These lists come from the new-people pass and are extended here, so neither pass
            // couples a person twice.
            List<Person> ftmCoupled = coupledLists.Item1;
            List<Person> amtCoupled = coupledLists.Item2;

            if (ftmChanges?.People != null && onlineChanges?.People != null)
            {
                var factMap = new Dictionary<string, string>();
                var citationMap = new Dictionary<string, string>();

                // Resolving coupled person duplicate
                foreach (Person ftmPerson in ftmChanges.People)
                {
                    // check if this person was coupled in a previous routine
                    if (ftmCoupled.Contains(ftmPerson)) { continue; }
                    // ignore if has no id
                    if (string.IsNullOrEmpty(ftmPerson?.Id)) { continue; }
                    // update and unchanged only
                    if (ftmPerson.Operation != OperationType.FM_UPDATE && ftmPerson.Operation != OperationType.FM_NONE) { continue; }

                    // find audit
                    Person onlineDuplicataPerson = onlineChanges.People.FirstOrDefault(p =>
                    {
                        if (amtCoupled.Contains(p)) { return false; } // person already coupled
                        if (p.Operation != OperationType.FM_UPDATE && p.Operation != OperationType.FM_NONE) { return false; } // should be update or unchanged
                        if (string.IsNullOrEmpty(p?.AmtId)) { return false; } // amtId should exist
                        // A candidate must have the same Id and the same AmtId, which means it is
                        // the same already-linked person appearing on both sides.
                        if (!ftmPerson.Id.Equals(p.Id)) { return false; } // annoying duplicate

                        return p.AmtId.Equals(ftmPerson.AmtId);
                    });

                    // The person is already mapped, so only its facts and citations still need
                    // pairing. This is why the person map is passed as null below.
                    if (onlineDuplicataPerson != null)
                    {
                        // If the data person has a note we can't update it via p.Note.AmtId.
                        // Tests show that in that case audit.Note won't be null and facts relationship with a person won't match
                        if (ftmPerson.Note != null && onlineDuplicataPerson.Note != null && ComparisonUtils.AreValuesEqual(ftmPerson.Note.Value, onlineDuplicataPerson.Note.Value))
                        {
                            ftmPerson.Note.AmtId = onlineDuplicataPerson.Note.AmtId;
                        }


                        ftmCoupled.Add(ftmPerson);
                        amtCoupled.Add(onlineDuplicataPerson);

                        PrepareIdentityForMapping(factMap, ftmPerson?.Facts, onlineDuplicataPerson?.Facts, GetFactId);
                        PrepareIdentityForMapping(citationMap, ftmPerson?.Citations, onlineDuplicataPerson?.Citations, GetCitationId);
                    }
                } // end By Persons

                _syncManager.ImportPersonAndFactMapping(null, factMap, DateTime.UtcNow, DateTime.UtcNow);
                _syncManager.ImportCitationsMapping(null, citationMap, DateTime.UtcNow, DateTime.UtcNow);
            }
        }

        private void PrepareIdentityForMapping<T>(Dictionary<string, string> map, List<T> ftmIdentityList, List<T> amtIdentityList, Func<string, string> GetIdentifyId) where T : Identity
        {
            if (ftmIdentityList != null && amtIdentityList != null)
            {
                List<T> ftmCoupled = new List<T>();
                List<T> amtCoupled = new List<T>();

                // Find new fact/citation/repository/source and put amtId
                foreach (T ftmIdentity in ftmIdentityList)
                {
                    // Only unlinked inserts on the ftm side can be paired. Each item pairs once
                    // per call, and map.ContainsKey stops a repeat across calls that share the
                    // same map.
                    if (ftmIdentity.Operation != OperationType.FM_INSERT || !string.IsNullOrEmpty(ftmIdentity.AmtId) || ftmCoupled.Contains(ftmIdentity))
                    {
                        continue;
                    }

                    foreach (T amtIdentity in amtIdentityList)
                    {
                        if (amtIdentity.Operation != OperationType.FM_INSERT || !string.IsNullOrEmpty(amtIdentity.Id) || amtCoupled.Contains(amtIdentity))
                        {
                            continue;
                        }

                        // compare identity
                        if (new SyncComparator(_syncManager).IsEqual(ftmIdentity, amtIdentity))
                        {
                            if (map.ContainsKey(ftmIdentity.Id))
                            {
                                // fact is coupled already
                                break;
                            }

                            ftmIdentity.AmtId = amtIdentity.AmtId;
                            // The online item gets the plain local id taken from the composite id.
                            // For facts and citations it is parsed out; repository and source ids
                            // are used unchanged.
                            amtIdentity.Id = GetIdentifyId(ftmIdentity.Id); // identity will respond of ftm-id composite format
                            amtIdentity.ClientId = ftmIdentity.ClientId;

                            // set this operations, data is coupled and doesn't need futur processing
                            ftmIdentity.Operation = OperationType.FM_UPDATE;
                            amtIdentity.Operation = OperationType.FM_UPDATE;

                            // mark as processed
                            map.Add(ftmIdentity.Id, amtIdentity.AmtId);
                            ftmCoupled.Add(ftmIdentity);
                            amtCoupled.Add(amtIdentity);

                            // At most one of these calls acts, depending on the runtime type. The
                            // other receives nulls from the "as" cast and does nothing.
                            FitCitations(amtIdentity as Citation, ftmIdentity as Citation);

                            FitSources(amtIdentity as Source, ftmIdentity as Source);

                            break;
                        }
                    }
                }
            }
        }

        private static void FitCitations(Citation amtCitation, Citation ftmCitation)
        {
            // fit local tables, because audit's amt ids won't be pulled as usual
            if (amtCitation != null && ftmCitation != null)
            {
                // The source link and the person owner are copied across, so the paired citations
                // point to the same source and person on both sides.
                ftmCitation.SourceAmtId = amtCitation.SourceAmtId;
                amtCitation.PersonId = ftmCitation.PersonId;

                if (amtCitation.Note != null && ftmCitation.Note != null)
                {
                    ftmCitation.Note.AmtId = amtCitation.Note.AmtId;
                }
            }
        }

        private static void FitSources(Source amtSource, Source ftmSource)
        {
            // fit local tables, because audit's amt ids won't be pulled as usual
            if (amtSource != null && ftmSource != null)
            {
                if (amtSource.Note != null && ftmSource.Note != null)
                {
                    ftmSource.Note.AmtId = amtSource.Note.AmtId;
                }
                else if (amtSource.Note != null && string.IsNullOrEmpty(amtSource.Note.Value) && ftmSource.Note == null)
                {
                    ftmSource.Note = new Note { Value = "", AmtId = amtSource.Note.AmtId, Operation = ftmSource.Operation };
                }
            }
        }

        private string GetFactId(string compositeId)
        {
            FactComposite fact = new FactComposite();
            fact.ParseFact(compositeId);
            return fact.Id;
        }

        private string GetCitationId(string compositeId)
        {
            CitationComposite citation = new CitationComposite();
            citation.ParseCitation(compositeId);
            return citation.Id;
        }

        private string GetRepositoreId(string compositeId)
        {
            return compositeId;
        }

        private string GetSourceId(string compositeId)
        {
            return compositeId;
        }
    }
}
