// Stand-in for the cloud backup store's client (a server): a person's sex as the store records it.
namespace FTM.Sync.Model.SMK
{
    public enum Gender
    {
        Unknown,
        Male,
        Female,
        Other
    }
}
