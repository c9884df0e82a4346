using System.Linq;
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public partial class SyncConflictResolutionPresenter
    {
        /// <summary>
        /// Whether the fields chosen by hand must be written into the records: true when they keep
        /// values of both sides (or both values); false when all keep one side, which type then gives.
        /// </summary>
        private static bool FtmDataNeedsEdit(IFieldedConflict conflict, out ConflictResolutionType type)
        {
            var sides = conflict.Fields.Values.Select(f => f.ConflictResolutionType).Where(t => t != ConflictResolutionType.None).Distinct().ToList();
            type = sides.Count == 1 ? sides[0] : ConflictResolutionType.Amalgamated;
            return sides.Count > 1 || type != ConflictResolutionType.UseLeft && type != ConflictResolutionType.UseRight;
        }

        /// <summary>FtmDataNeedsEdit for a source (its note is combined as the other fields are).</summary>
        private static bool FtmSourceDataNeedsEdit(IFieldedConflict conflict, out ConflictResolutionType type)
        {
            return FtmDataNeedsEdit(conflict, out type);
        }
    }
}
