/*
 * Models the conflicts a sync or merge finds: each Conflict pairs a record's desktop (Ftm) and
 * online (Amt) versions, typed by the generic Conflict<T> and one subclass per record kind. The
 * abstract base exposes both versions as Identity so code can handle any kind alike.
 * PersonConflict groups one person's conflicting parts, and ConflictCollection gathers the people,
 * repositories, sources and artifacts of the whole run.
 */
using System.Collections.Generic;

namespace FTM.Sync.Data
{
    /// <summary>A record changed on both sides: its desktop (Ftm) and online (Amt) versions.</summary>
    public abstract class Conflict
    {
        public abstract Identity AmtIdentity { get; }

        public abstract Identity FtmIdentity { get; }

        /// <summary>The desktop ID of the record the conflict is about.</summary>
        public string ItemId => FtmIdentity?.Id ?? AmtIdentity?.Id;
    }

    /// <summary>
    /// Either version may be null: ItemId then takes the other's Id, so a conflict with only an Amt
    /// version gets the Amt Id.
    /// </summary>
    public class Conflict<T> : Conflict where T : Identity
    {
        public Conflict(T ftm, T amt)
        {
            Ftm = ftm;
            Amt = amt;
        }

        public T Ftm { get; set; }

        public T Amt { get; set; }

        /// <summary>
        /// These overrides let the base type read each version without knowing T.
        /// </summary>
        public override Identity AmtIdentity => Amt;

        public override Identity FtmIdentity => Ftm;
    }

    /// <summary>
    /// Each subclass only fixes T, so code can tell record kinds apart by type.
    /// </summary>
    public class FactConflict : Conflict<Fact>
    {
        public FactConflict(Fact ftm, Fact amt) : base(ftm, amt) { }
    }

    public class CitationConflict : Conflict<Citation>
    {
        public CitationConflict(Citation ftm, Citation amt) : base(ftm, amt) { }
    }

    public class RelationshipConflict : Conflict<Relationship>
    {
        public RelationshipConflict(Relationship ftm, Relationship amt) : base(ftm, amt) { }

        /// <summary>True for a second spouse relationship of the same family, which is not shown.</summary>
        public bool HideFromUser { get; set; }

        /// <summary>
        /// The family of the desktop version, null when there is no desktop version.
        /// </summary>
        public string FtmFamilyId => Ftm?.FamilyId;
    }

    public class WeblinkConflict : Conflict<Weblink>
    {
        public WeblinkConflict(Weblink ftm, Weblink amt) : base(ftm, amt) { }
    }

    public class FamilySearchConflict : Conflict<FamilySearch>
    {
        public FamilySearchConflict(FamilySearch ftm, FamilySearch amt) : base(ftm, amt) { }
    }

    public class PersonImageConflict : Conflict<PersonImage>
    {
        public PersonImageConflict(PersonImage ftm, PersonImage amt) : base(ftm, amt) { }
    }

    public class RepositoryConflict : Conflict<Repository>
    {
        public RepositoryConflict(Repository ftm, Repository amt) : base(ftm, amt) { }
    }

    public class SourceConflict : Conflict<Source>
    {
        public SourceConflict(Source ftm, Source amt) : base(ftm, amt) { }
    }

    public class ArtifactConflict : Conflict<Artifact>
    {
        public ArtifactConflict(Artifact ftm, Artifact amt) : base(ftm, amt) { }
    }

    /// <summary>The conflicts of one person: the person (with its notes) and its conflicting parts.</summary>
    public class PersonConflict
    {
        /// <summary>
        /// Person is set by whoever builds the conflict; the lists start empty and are filled in
        /// place, having no setters.
        /// </summary>
        public Person Person { get; set; }

        public FamilySearchConflict FamilySearch { get; set; }

        public PersonImageConflict ImageConflict { get; set; }

        public List<FactConflict> Facts { get; } = new List<FactConflict>();

        public List<CitationConflict> Citations { get; } = new List<CitationConflict>();

        public List<RelationshipConflict> Relationships { get; } = new List<RelationshipConflict>();

        public List<WeblinkConflict> Weblinks { get; } = new List<WeblinkConflict>();
    }

    /// <summary>All conflicts of a sync (IsSyncConflict) or of a merge.</summary>
    public class ConflictCollection
    {
        /// <summary>
        /// False means the conflicts come from a merge.
        /// </summary>
        public bool IsSyncConflict { get; set; }

        /// <summary>
        /// Like PersonConflict's lists, these are read-only references filled in place.
        /// </summary>
        public List<PersonConflict> People { get; } = new List<PersonConflict>();

        public List<RepositoryConflict> Repositories { get; } = new List<RepositoryConflict>();

        public List<SourceConflict> Sources { get; } = new List<SourceConflict>();

        public List<ArtifactConflict> Artifacts { get; } = new List<ArtifactConflict>();
    }
}
