/*
 * Equates two artifacts by name, description, category and date; a null on either side gives
 * false, so even two null artifacts are unequal.
 */
using FTM.Sync.Data;
using Date = FTM.Sync.Data.Date;

namespace FTM.UI.PlanModule.Views.SyncUI.SyncDuplicate
{
    public partial class SyncComparator
    {
        protected virtual bool IsInternalEqual(Artifact a, Artifact b)
        {
            if (a == null || b == null) { return false; }

            return ComparisonUtils.AreValuesEqual(a.Name, b.Name) &&
                ComparisonUtils.AreValuesEqual(a.Description, b.Description) &&
                ComparisonUtils.AreValuesEqual(a.Category, b.Category) &&
                AreDatesEqual(a.Date, b.Date);
        }
    }
}
