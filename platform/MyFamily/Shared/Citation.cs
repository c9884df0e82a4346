using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>A citation as a value: the source cited and the page (detail).</summary>
    public class Citation : ICitation
    {
        public SourceID ID { get; set; }

        public IMasterSource MasterSource { get; set; }

        public string Page { get; set; }

        public string ToString(string format) => ToString();

        public override string ToString() => string.IsNullOrEmpty(Page) ? MasterSource?.Title ?? string.Empty : MasterSource?.Title + ", " + Page;
    }
}
