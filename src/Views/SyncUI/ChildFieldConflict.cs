/*
 * Holds the single field comparison for a child conflict: the Nature of the Amt and Ftm sides,
 * stored in Fields under RelationshipType. HasConflicts is true when that comparison gave any
 * resolution other than None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    class ChildFieldConflict : IFieldedConflict
    {
        public enum ChildFields
        {
            RelationshipType
        }

        public ChildConflict ChildConflict;

        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();

        public ChildFieldConflict(ChildConflict childConflict)
        {
            ChildConflict = childConflict;
            _fields.Add((int)ChildFields.RelationshipType,
                        FieldConflict.CreateFieldConflict(childConflict.Amt.Nature, childConflict.Ftm.Nature));
        }

        #region IFieldedConflict Members

        public Dictionary<int, FieldConflict> Fields
        {
            get { return _fields; }
        }

        public bool HasConflicts
        {
            get { return _fields[(int) ChildFields.RelationshipType].ConflictResolutionType != ConflictResolutionType.None; }
        }
        #endregion
    }
}
