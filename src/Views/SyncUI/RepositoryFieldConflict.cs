/*
 * Compares one repository conflict's two sides on six fields and keeps one FieldConflict for each,
 * keyed by RepositoryField cast to int. The text fields have null replaced by an empty string
 * before comparison, so a missing value and an empty one compare alike. HasConflicts is true when
 * any of the six fields has a resolution type other than None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>
    /// Compares the fields of one repository conflict (a null text counts as empty).
    /// </summary>
    public class RepositoryFieldConflict : IFieldedConflict
    {
        public enum RepositoryField
        {
            Email,
            CallNumber,
            Address,
            Name,
            Note,
            Phone
        }

        /// <summary>
        /// Filled once in the constructor with all six RepositoryField keys; Fields hands out this
        /// same dictionary.
        /// </summary>
        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();

        public RepositoryConflict RepositoryConflict;

        public RepositoryFieldConflict(RepositoryConflict conflict)
        {
            RepositoryConflict = conflict;
            // Example: Amt.Email null and Ftm.Email "" both become "", so CreateFieldConflict
            // receives two equal values.
            _fields.Add((int)RepositoryField.Email,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Email ?? string.Empty, conflict.Ftm.Email ?? string.Empty));
            _fields.Add((int)RepositoryField.CallNumber,
                        FieldConflict.CreateFieldConflict(conflict.Amt.CallNumber ?? string.Empty, conflict.Ftm.CallNumber ?? string.Empty));
            _fields.Add((int)RepositoryField.Address,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Address ?? string.Empty, conflict.Ftm.Address ?? string.Empty));
            _fields.Add((int)RepositoryField.Name,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Name ?? string.Empty, conflict.Ftm.Name ?? string.Empty));
            // Note is the one field passed without the ?? substitution, so its two values reach
            // CreateFieldConflict as they are.
            _fields.Add((int)RepositoryField.Note,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Note, conflict.Ftm.Note));
            _fields.Add((int)RepositoryField.Phone,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Phone ?? string.Empty, conflict.Ftm.Phone ?? string.Empty));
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
                // All six keys exist from construction, so each lookup succeeds; the check ends at
                // the first field whose type is not None.
                return _fields[(int)RepositoryField.Email].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RepositoryField.CallNumber].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RepositoryField.Address].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RepositoryField.Name].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RepositoryField.Note].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)RepositoryField.Phone].ConflictResolutionType != ConflictResolutionType.None;
            }
        }

        #endregion
    }
}
