/*
 * Compares the Amt and Ftm sides of one artifact conflict field by field. The constructor builds
 * one FieldConflict each for date, description and name, keyed by the ArtifactField value cast to
 * int. HasConflicts then reports whether any of the three has a resolution other than None.
 */
using System.Collections.Generic;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public class ArtifactFieldConflict : IFieldedConflict
    {
        public enum ArtifactField
        {
            Date,
            Description,
            Name,
        }

        Dictionary<int, FieldConflict> _fields = new Dictionary<int, FieldConflict>();
        public ArtifactConflict ArtifactConflict;

        public ArtifactFieldConflict(ArtifactConflict artifactConflict)
        {
            ArtifactConflict = artifactConflict;
            _fields.Add((int)ArtifactField.Date,
                        FieldConflict.CreateFieldConflict(artifactConflict.Amt.Date, artifactConflict.Ftm.Date));
            // Null descriptions and names become empty strings before comparing, so a null on one
            // side and empty text on the other compare equal and give None. Without this, a null
            // Amt value would not count as a string and would compare as UseLeft.
            _fields.Add((int)ArtifactField.Description,
                        FieldConflict.CreateFieldConflict(artifactConflict.Amt.Description ?? string.Empty,
                                                          artifactConflict.Ftm.Description ?? string.Empty));
            _fields.Add((int)ArtifactField.Name,
                        FieldConflict.CreateFieldConflict(artifactConflict.Amt.Name ?? string.Empty,
                                                          artifactConflict.Ftm.Name ?? string.Empty));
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
                // Indexing by key throws if an entry is missing, so this relies on the constructor
                // having added all three fields.
                return _fields[(int)ArtifactField.Date].ConflictResolutionType != ConflictResolutionType.None
                       || _fields[(int)ArtifactField.Description].ConflictResolutionType !=
                       ConflictResolutionType.None
                       || _fields[(int)ArtifactField.Name].ConflictResolutionType !=
                       ConflictResolutionType.None;
            }
        }

        #endregion
    }
}
