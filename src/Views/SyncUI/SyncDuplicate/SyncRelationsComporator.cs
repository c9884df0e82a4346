/*
 * Decides whether a person from the FTM list and a person from the Amt list have matching nearest
 * relatives. IsEqual finds each person by its own key (Id for FTM, AmtId for Amt). It then gathers
 * the spouse, mother, father and child relationships whose targets exist in the same list, and
 * compares the two sets. The counts must match, and each FTM relative must find an Amt relative
 * with the same role that shares both ids or is equal by facts. The fact comparison runs through
 * SyncComparablePerson built with the injected SyncManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Sync.Data;
using FTM.Sync.Manager;
using Role = FTM.Sync.Data.Role;

namespace FTM.UI.PlanModule.Views.SyncUI.SyncDuplicate
{
    /// <summary>
    /// Сравнение ближайших родственников с учетом удаления (не всех родственников сравнивает)
    /// </summary>
    public class SyncRelationsComporator
    {
        private readonly SyncManager _syncManager;

        public SyncRelationsComporator(SyncManager syncManager)
        {
            _syncManager = syncManager;
        }

        public bool IsEqual(string ftmId, 
            string amtId, List<Person> ftmPersonList,
            List<Person> amtPersonList)
        {
            // A missing id on either side makes the pair unequal, without any lookup.
            if (string.IsNullOrEmpty(ftmId) || string.IsNullOrEmpty(amtId))
            {
                return false;
            }

            // Exactly one list being null means unequal; both null are treated as equal at the
            // next check without comparing relatives.
            if ((ftmPersonList == null) != (amtPersonList == null))
            {
                return false;
            }

            if (ftmPersonList == null || amtPersonList == null)
            {
                return true;
            }

            // Each side is resolved with its own key: FTM by Id, Amt by AmtId.
            var nearestFtmRelatives = GetFtmNearestRelatives(ftmId, ftmPersonList);
            var nearestAmtRelatives = GetAmtNearestRelatives(amtId, amtPersonList);
            if (nearestFtmRelatives.Count != nearestAmtRelatives.Count)
            {
                return false;
            }

            return CompareFtmAndAmtRelatives(nearestFtmRelatives, nearestAmtRelatives);
        }

        private List<Tuple<Role, Person>> GetAmtNearestRelatives(string amtId, List<Person> amtPersonList)
        {
            var result = new List<Tuple<Role, Person>>();
            var person = amtPersonList.FirstOrDefault(p => p.AmtId == amtId);
            // An unknown person or null Relationships yields an empty result, so two people with
            // no resolvable relatives compare as equal.
            var nearestRelatives = person?.Relationships?.Where(x => x.Role == Role.Spouse ||
                    x.Role == Role.Mother || x.Role == Role.Father || x.Role == Role.Child)
                .ToList();
            if (nearestRelatives != null)
                foreach (var rel in nearestRelatives)
                {
                    // A relationship whose target is not in the list is dropped, so only relatives
                    // resolvable in the same list are counted.
                    var relative = amtPersonList.FirstOrDefault(p => p.AmtId == rel.Target);
                    if (relative != null)
                    {
                        result.Add(Tuple.Create(rel.Role, relative));
                    }
                }

            return result;
        }

        private List<Tuple<Role, Person>> GetFtmNearestRelatives(string ftmId, List<Person> ftmPersonList)
        {
            var result = new List<Tuple<Role, Person>>();

            var person = ftmPersonList.FirstOrDefault(p => p.Id == ftmId);

            var nearestRelatives = person?.Relationships?.Where(x => x.Role == Role.Spouse ||
                x.Role == Role.Mother || x.Role == Role.Father || x.Role == Role.Child).ToList();

            if (nearestRelatives != null)
                foreach (var rel in nearestRelatives)
                {
                    var relative = ftmPersonList.FirstOrDefault(p => p.Id == rel.Target);
                    if (relative != null)
                    {
                        result.Add(Tuple.Create(rel.Role, relative));
                    }
                }

            return result;
        }

        //нужно просмотреть ближайших родственников из ftm
        //запомнить роль с которой идет повтор
        //если есть ftmId у родственника(удаленный), имеющий дубль в амт, то сравниваем по нему, иначе по амтId
        private bool CompareFtmAndAmtRelatives(List<Tuple<Role, Person>> nearestFtmRelatives, List<Tuple<Role, Person>> nearestAmtRelatives)
        {
            // Each FTM relative adds at most one, because the inner loop stops at its first match.
            int sameRelativesCount = 0;

            foreach (var ftmRel in nearestFtmRelatives)
            {
                foreach (var amtRel in nearestAmtRelatives)
                {
                    // Roles must match exactly; a Mother is never compared against a Father,
                    // Spouse or Child.
                    if (ftmRel.Item1 != amtRel.Item1)
                    {
                        continue;
                    }

                    var ftmPerson = ftmRel.Item2;
                    var amtPerson = amtRel.Item2;

                    // Id match: the FTM relative has an Id and the Amt relative has an AmtId, and
                    // both carry the same Id and the same AmtId.
                    if (!string.IsNullOrEmpty(ftmPerson?.Id))
                    {
                        if (!string.IsNullOrEmpty(amtPerson?.AmtId) &&
                            ftmPerson.Id.Equals(amtPerson.Id) && amtPerson.AmtId.Equals(ftmPerson.AmtId))
                        {
                            sameRelativesCount++;
                            break;
                        }
                    }
                    
                    // Reached when the ids are absent or differ; the pair may still match on
                    // facts.
                    var comparablePerson = new SyncComparablePerson(ftmPerson, _syncManager);
                    var comparableAmtPerson = new SyncComparablePerson(amtPerson, _syncManager);
                    if (comparablePerson.IsEqualByFacts(comparableAmtPerson))
                    {
                        sameRelativesCount++;
                        break;
                    }
                }
            }
            // Example: with 3 relatives on each side, where 2 FTM relatives find a match, 2 ≠ 3
            // gives false.
            return sameRelativesCount == nearestFtmRelatives.Count;
        }
    }
}
