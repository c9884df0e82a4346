namespace Sync.SMK.PageData
{
}

namespace Sync.SMK.Ancestry.ChangeLog
{
}
