/*
 * Compares the FamilySearch ids of the Amt and Ftm sides of one FamilySearch conflict and stores
 * the result as the only entry in Fields, under FamilySearchId. HasConflicts is true whenever that
 * comparison did not end in None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    class FamilySearchFieldConflict : IFieldedConflict
    {
        public enum FamilySearchFields
        {
            FamilySearchId,
        }

        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();
        public FamilySearchConflict FamilySearchConflict;

        public FamilySearchFieldConflict(FamilySearchConflict familySearchConflict)
        {
            FamilySearchConflict = familySearchConflict;
            // Ids are passed without null coalescing, so a null on one side and a value on the
            // other always gives a result other than None.
            _fields.Add((int)FamilySearchFields.FamilySearchId,
                        FieldConflict.CreateFieldConflict(familySearchConflict.Amt.FamilySearchId,
                                                          familySearchConflict.Ftm.FamilySearchId));
        }

        #region IFieldedConflict Members

        public Dictionary<int, FieldConflict> Fields
        {
            get { return _fields; }
        }

        public bool HasConflicts
        {
            get
            {
                return _fields[(int) FamilySearchFields.FamilySearchId].ConflictResolutionType !=
                       ConflictResolutionType.None;
            }
        }

        #endregion
    }
}
