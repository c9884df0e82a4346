/*
 * Lists and adds the facts linked to one person by the person's ID, querying the Fact table on
 * every call. Each fact comes back as a FactRecord that reads its own row on access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using TableID = FTM.Data.NextDB.NextDbUtil.TableID;

namespace FTM.Data
{
    /// <summary>The facts of one person in the tree file.</summary>
    internal sealed class PersonFactManager : IPersonFactManager
    {
        private readonly DataManager _data;
        private readonly int _personId;

        public PersonFactManager(DataManager data, int personId)
        {
            _data = data;
            _personId = personId;
        }

        public IList<IFact> FindAll(FactTypeID factType)
        {
            // Facts of the given type in order of ID; a person with none gets an empty list, not
            // null.
            return _data.Db.Query("SELECT ID FROM Fact WHERE LinkTableID = @p0 AND LinkID = @p1 AND FactTypeID = @p2 ORDER BY ID", TableID.PERSON, _personId, factType)
                .Select(row => (IFact)new FactRecord(_data, Convert.ToInt32(row[0]))).ToList();
        }

        public IFact Create(FactTypeID factType, Text value)
        {
            // Goes through Insert, so the new fact is journaled and undone with the command that
            // made it. The row ID is narrowed to int.
            var id = _data.Db.Insert("Fact", ("LinkTableID", TableID.PERSON), ("LinkID", _personId), ("FactTypeID", factType), ("Text", value.Value));
            return new FactRecord(_data, (int)id);
        }
    }
}
