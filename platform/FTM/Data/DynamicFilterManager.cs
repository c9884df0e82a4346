using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared.Interfaces;

namespace FTM.Data
{
    /// <summary>The saved lists of people: FilterGroup (a list) and FilterGroupPerson (its people, in order).</summary>
    internal sealed class DynamicFilterManager : IDynamicFilterManager
    {
        private readonly DataManager _data;

        public DynamicFilterManager(DataManager data)
        {
            _data = data;
        }

        /// <summary>A tree made before saved lists has no such tables, so no lists.</summary>
        private bool HasLists => _data.Db.Int("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'FilterGroup'") > 0;

        public IList<KeyValuePair<long, string>> GetGroups()
        {
            return !HasLists ? new List<KeyValuePair<long, string>>()
                : _data.Db.Query("SELECT ID, Name FROM FilterGroup ORDER BY Name").Select(row => new KeyValuePair<long, string>((long)row[0], (string)row[1])).ToList();
        }

        /// <summary>People deleted since the list was saved are left out.</summary>
        public IList<long> GetPersonsForGroup(long groupId)
        {
            return !HasLists ? new List<long>()
                : _data.Db.Query("SELECT FilterGroupPerson.PersonID FROM FilterGroupPerson JOIN Person ON Person.ID = FilterGroupPerson.PersonID "
                    + "WHERE FilterGroupPerson.FilterGroupID = @p0 ORDER BY FilterGroupPerson.ID", groupId).Select(row => Convert.ToInt64(row[0])).ToList();
        }
    }
}
