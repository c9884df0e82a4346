/*
 * Compares one web link conflict's two sides on name and address, with null replaced by an empty
 * string before each comparison. HasConflicts is true when either field's resolution type is not
 * None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>
    /// Compares the name and address of one web link conflict.
    /// </summary>
    public class WeblinkFieldConflict : IFieldedConflict
    {
        public enum WeblinkFields
        {
            Name,
            Url
        }

        /// <summary>
        /// Keyed by WeblinkFields cast to int; the constructor adds both keys, Name and Url.
        /// </summary>
        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();

        public WeblinkConflict WeblinkConflict;

        public WeblinkFieldConflict(WeblinkConflict conflict)
        {
            WeblinkConflict = conflict;
            // Example: Amt.Name null and Ftm.Name "" are both passed as "", so a missing name
            // equals an empty one.
            _fields.Add((int)WeblinkFields.Name,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Name ?? string.Empty, conflict.Ftm.Name ?? string.Empty));
            _fields.Add((int)WeblinkFields.Url,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Url ?? string.Empty, conflict.Ftm.Url ?? string.Empty));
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
                // Both keys exist from construction, so neither lookup can throw.
                return _fields[(int)WeblinkFields.Name].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)WeblinkFields.Url].ConflictResolutionType != ConflictResolutionType.None;
            }
        }

        #endregion
    }
}
