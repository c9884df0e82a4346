/*
 * Builds field-by-field comparisons between the Amt and Ftm sides of a citation conflict for page,
 * text, note, link and source id. Each is keyed by its CitationFields value cast to int.
 * HasConflicts reports whether any of the five has a resolution other than None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public class CitationFieldConflict : IFieldedConflict
    {
        public enum CitationFields
        {
            Page,
            Text,
            Note,
            Link,
            SourceId
        }

        /// <summary>
        /// HasConflicts indexes all five keys, so the constructor must add each of them or the
        /// getter throws.
        /// </summary>
        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();
        public CitationConflict CitationConflict;

        public CitationFieldConflict(CitationConflict citationConflict)
        {
            CitationConflict = citationConflict;
            _fields.Add((int)CitationFields.Page, FieldConflict.CreateFieldConflict(citationConflict.Amt.Page, citationConflict.Ftm.Page));
            _fields.Add((int)CitationFields.Text, FieldConflict.CreateFieldConflict(citationConflict.Amt.Text, citationConflict.Ftm.Text));
            _fields.Add((int)CitationFields.Note, FieldConflict.CreateFieldConflict(citationConflict.Amt.Note, citationConflict.Ftm.Note));
            _fields.Add((int)CitationFields.Link, FieldConflict.CreateFieldConflict(citationConflict.Amt.Link, citationConflict.Ftm.Link));
            // The source id comparison keeps its two values but not its computed resolution. That
            // resolution is overwritten with the one already stored on the Amt citation, so
            // HasConflicts follows that stored choice for this field whether or not the ids match.
            var sourceIdConflict = FieldConflict.CreateFieldConflict(citationConflict.Amt.SourceId, citationConflict.Ftm.SourceId);
            sourceIdConflict.ConflictResolutionType = citationConflict.Amt.ConflictResolution;
            _fields.Add((int) CitationFields.SourceId, sourceIdConflict);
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
                    return (
                        _fields[(int)CitationFields.Page].ConflictResolutionType != ConflictResolutionType.None 
                        || _fields[(int)CitationFields.Link].ConflictResolutionType != ConflictResolutionType.None
                        || _fields[(int)CitationFields.Text].ConflictResolutionType != ConflictResolutionType.None
                        || _fields[(int)CitationFields.SourceId].ConflictResolutionType != ConflictResolutionType.None
                        || _fields[(int)CitationFields.Note].ConflictResolutionType != ConflictResolutionType.None
                        );
            }
        }

        #endregion
    }
}
