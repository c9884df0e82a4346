using FTM.Data.DB;
using FTM.Data.NextDB;
using MyFamily.Shared.Interfaces;

namespace FTM.Import
{
    /// <summary>Writes people's facts and places into a tree that is being made (new tree, import).</summary>
    public class ImportDbWrapper
    {
        private readonly IFtmDatabaseNext _db;

        public ImportDbWrapper(IFtmDatabaseNext db)
        {
            _db = db;
        }

        /// <summary>Adds a fact of the person with its text, saved; the caller makes it preferred.</summary>
        public IDbFact CreatePreferredFact(IDbPerson person, FactTypeID factType, string text = null)
        {
            IDbFact fact = _db.DbFactManager.CreateFact(person, factType);
            fact.Text = text;
            Save(fact);
            return fact;
        }

        /// <summary>Links the fact to the place of that name (the standardized one when given), added when the tree has none.</summary>
        public void CreateOrGetPlace(IDbFact fact, string placeName, IPlaceName standardized)
        {
            string name = string.IsNullOrEmpty(standardized?.Text) ? placeName : standardized.Text;
            fact.PlaceId = _db.DbPlaceManager.GetOrCreate(name.Trim()).ID;
        }

        public void Save(IDbFact fact)
        {
            _db.DbFactManager.SaveObject(fact);
        }
    }
}
