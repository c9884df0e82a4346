/*
 * Compares one source conflict's two sides on eight fields and keeps one FieldConflict for each,
 * keyed by SourceField cast to int. The Repository entry compares the two sides' RepositoryId
 * values. Text fields and the repository ID have null replaced by an empty string first; Note is
 * passed unchanged. HasConflicts is true as soon as any field's resolution type is not None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    /// <summary>
    /// Compares the fields of one source conflict; Repository holds the repository's ID.
    /// </summary>
    public class SourceFieldConflict : IFieldedConflict
    {
        public enum SourceField
        {
            Author,
            CallNumber,
            Note,
            PublishDate,
            Publisher,
            PublishLocation,
            Title,
            Repository
        }

        /// <summary>
        /// Holds exactly the eight SourceField keys added in the constructor, exposed directly
        /// through Fields.
        /// </summary>
        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();

        public SourceConflict SourceConflict;

        public SourceFieldConflict(SourceConflict conflict)
        {
            SourceConflict = conflict;
            // Every field passes the Amt value first and the Ftm value second, the same order as
            // the other fielded conflicts.
            _fields.Add((int)SourceField.Author,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Author ?? string.Empty, conflict.Ftm.Author ?? string.Empty));
            _fields.Add((int)SourceField.CallNumber,
                        FieldConflict.CreateFieldConflict(conflict.Amt.CallNumber ?? string.Empty, conflict.Ftm.CallNumber ?? string.Empty));
            // Note skips the ?? string.Empty step, so its values go to CreateFieldConflict as they
            // stand.
            _fields.Add((int)SourceField.Note,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Note, conflict.Ftm.Note));
            _fields.Add((int)SourceField.PublishDate,
                        FieldConflict.CreateFieldConflict(conflict.Amt.PublishDate ?? string.Empty, conflict.Ftm.PublishDate ?? string.Empty));
            _fields.Add((int)SourceField.Publisher,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Publisher ?? string.Empty, conflict.Ftm.Publisher ?? string.Empty));
            _fields.Add((int)SourceField.PublishLocation,
                        FieldConflict.CreateFieldConflict(conflict.Amt.PublishLocation ?? string.Empty, conflict.Ftm.PublishLocation ?? string.Empty));
            _fields.Add((int)SourceField.Title,
                        FieldConflict.CreateFieldConflict(conflict.Amt.Title ?? string.Empty, conflict.Ftm.Title ?? string.Empty));
            // Example: a source with no repository on one side (null) and "" on the other compares
            // as "" against "", so the IDs count as equal.
            _fields.Add((int)SourceField.Repository,
                        FieldConflict.CreateFieldConflict(conflict.Amt.RepositoryId ?? string.Empty, conflict.Ftm.RepositoryId ?? string.Empty));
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
                // Each indexed key was added in the constructor, so the lookups cannot fail; the
                // ORs stop at the first field not at None.
                return _fields[(int)SourceField.Author].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.CallNumber].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.Note].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.PublishDate].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.Publisher].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.PublishLocation].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.Title].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)SourceField.Repository].ConflictResolutionType != ConflictResolutionType.None;
            }
        }

        #endregion
    }
}
