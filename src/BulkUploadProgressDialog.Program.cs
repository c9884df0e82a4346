using FTM.Sync.Manager.SpecificSyncEntities;
using FTM.UI;

namespace FTM.UI.PlanModule
{
    /// <summary>The upload dialog as the program's InitialSyncToAncestry handler runs it.</summary>
    public partial class BulkUploadProgressDialog : IBulkUploadDialog
    {
        ISpecificSyncEntity IBulkUploadDialog.SyncEntity => SyncEntity;
    }
}
