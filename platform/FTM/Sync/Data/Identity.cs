namespace FTM.Sync.Data
{
    /// <summary>
    /// A record of the sync model, by its ID. Only declared here, for the export dialog's debug sync
    /// formats; the sync model is written with the online sync.
    /// </summary>
    public class Identity
    {
        public long Id { get; set; }
    }
}
