namespace Sync.SMK.PageData
{
}

namespace Sync.SMK.Ancestry.ChangeLog
{
}

namespace FTM.UI.PlanModule.Services.SnapshotServices
{
}

namespace FTM.UI.Common.Services.TreeVaultSynchronization
{
}
