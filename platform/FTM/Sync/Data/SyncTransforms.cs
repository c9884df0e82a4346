/*
 * Gives the fact token the sync model uses for a fact type of the tree. Default is one shared
 * instance, and it holds no state.
 */
using MyFamily.Shared.Interfaces;

namespace FTM.Sync.Data
{
    /// <summary>The sync model's fact tokens of the tree's fact types (as the upload gives them).</summary>
    public class SyncTransforms
    {
        public static SyncTransforms Default { get; } = new SyncTransforms();

        public FactTokenName GetFactTokenName(FactTypeID type)
        {
            // Only Name, Gender, Birth, Death and Marriage get their own token; any other
            // FactTypeID gets OTHER.
            switch (type)
            {
                case FactTypeID.Name:
                    return FactTokenName.Name;
                case FactTypeID.Gender:
                    return FactTokenName.FT_local_designation;
                case FactTypeID.Birth:
                    return FactTokenName.LockBirthDate;
                case FactTypeID.Death:
                    return FactTokenName.LockDeathDate;
                case FactTypeID.Marriage:
                    return FactTokenName.LockMarriageDate;
                default:
                    return FactTokenName.OTHER;
            }
        }
    }
}
