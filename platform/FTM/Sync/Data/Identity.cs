namespace FTM.Sync.Data
{
    /// <summary>
    /// A record of the sync model: its desktop ID (Id, for a fact or citation the composite of
    /// FactComposite/CitationComposite), its online ID (AmtId), the client ID, what the sync does to
    /// it and how a conflict on it is resolved.
    /// </summary>
    public class Identity
    {
        public string Id { get; set; }

        public string AmtId { get; set; }

        public string ClientId { get; set; }

        public OperationType Operation { get; set; }

        public ConflictResolutionType ConflictResolution { get; set; }

        /// <summary>True for a record that only points at another (it carries no data of its own).</summary>
        public bool IsSelfClosing { get; set; }
    }
}
