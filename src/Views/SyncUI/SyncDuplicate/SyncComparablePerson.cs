using FTM.Sync.Data;
using FTM.Sync.Manager;
using System.Collections.Generic;
using System.Linq;

namespace FTM.UI.PlanModule.Views.SyncUI.SyncDuplicate
{
    /// <summary>
    /// Person wrapper for easier comparison of facts
    /// </summary>
    public class SyncComparablePerson
    {
        /// <summary>
        /// Compares only by the comparable facts
        /// Facts with Preferred = true will be compared
        /// </summary>
        public bool IsEqualByFacts(SyncComparablePerson other)
        {
            if (FactsCompare(other))
            {
                return true;
            }
            return false;
        }
        #region Private fields
        // A person MUST have the same name and DOB to match another person

        FactTokenName[] _comparableTokens = new FactTokenName[]
        {
            FactTokenName.Name,
            FactTokenName.LockBirthDate,
            FactTokenName.LockMarriageDate,
            FactTokenName.LockBirthPlace,
            FactTokenName.LockDeathDate
        };
        #endregion
        #region Constructors
        /// <summary>
        /// This if for comparison for every field
        /// </summary>
        public SyncComparablePerson(Person person, SyncManager syncManager)
        {
            _person = person;
            _syncManager = syncManager;
        }
        #endregion
        #region Private methods
        private List<Fact> Facts => _person?.Facts;

        /// <summary>
        /// Name and birth date must both be present and equal; the other facts only matter when
        /// this person has them.
        /// </summary>
        private bool FactsCompare(SyncComparablePerson other)
        {
            if (other == null || Facts == null || other.Facts == null)
            {
                return false;
            }

            // Equality of single facts is delegated to SyncComparator, built from the sync manager
            // passed in.
            var comparer = new SyncComparator(_syncManager);

            foreach (var token in _comparableTokens)
            {
                var left = GetPreferredFact(token);
                var right = other.GetPreferredFact(token);

                //Name and Birth Date facts are required, so they can not be null
                //and false is returned when one of the facts is null
                if (token == FactTokenName.Name || token == FactTokenName.LockBirthDate)
                {
                    if (left == null || right == null)
                        return false;

                    if (!comparer.IsEqual(left, right))
                        return false;
                }
                else
                {
                    // Only this side is checked for null, so the result can differ depending on
                    // which person calls; right may reach IsEqual as null.
                    if (left != null && !comparer.IsEqual(left, right))
                        return false;
                }
            }

            return true;
        }

        private Fact GetPreferredFact(FactTokenName token)
        {
            // Only the first preferred fact with the token is used; non-preferred facts never take
            // part.
            return Facts?.FirstOrDefault(x => x.Token == token && x.Preferred);
        }
        #endregion
        #region Overrides
        public override string ToString()
        {
            var name = GetPreferredFact(FactTokenName.Name);

            // _person is dereferenced directly here, unlike the null-tolerant Facts accessor.
            return $@"Operation: {_person.Operation}, Id: {_person.Id}, " +
                $@"AmtId: {_person.AmtId}, Name: {name?.Family} {name?.Given} " +
                $@"{name?.Suffix}";
        }
        #endregion
        #region Private fields
        private readonly Person _person;
        private readonly SyncManager _syncManager;
        #endregion
    }
}
