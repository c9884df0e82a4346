/*
 * Compares one relationship conflict's two sides on three fields: nature, preference and role. It
 * stores one FieldConflict for each field, keyed by the field's enum value. HasConflicts reports
 * whether any of the three has a resolution type other than None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>
    /// Compares the nature, preference and role of one relationship conflict.
    /// </summary>
    public class RelationshipFieldConflict : IFieldedConflict
    {
        public enum RelationshipField
        {
            Nature,
            Preferred,
            Role
        }

        /// <summary>
        /// Keyed by RelationshipField cast to int, so callers index Fields with the enum; the
        /// constructor fills all three keys.
        /// </summary>
        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();

        public RelationshipConflict RelationshipConflict;

        public RelationshipFieldConflict(RelationshipConflict conflict)
        {
            RelationshipConflict = conflict;
            // Each field passes the Amt side first and the Ftm side second; values go through
            // without any null substitution.
            _fields.Add((int)RelationshipField.Nature,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Nature, conflict.Ftm.Nature));
            _fields.Add((int)RelationshipField.Preferred,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Preferred, conflict.Ftm.Preferred));
            _fields.Add((int)RelationshipField.Role,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Role, conflict.Ftm.Role));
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
                // The indexers cannot miss, because every key was added in the constructor; one
                // field not at None is enough to report a conflict.
                return _fields[(int)RelationshipField.Nature].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RelationshipField.Preferred].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RelationshipField.Role].ConflictResolutionType != ConflictResolutionType.None;
            }
        }

        #endregion
    }
}
