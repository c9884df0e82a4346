namespace MyFamily.Shared
{
    /// <summary>The formats citations are written in; DefaultFormat is the source's title with the citation's detail.</summary>
    public class CitationFormatInfo
    {
        public static CitationFormatInfo Default { get; } = new CitationFormatInfo();

        public string DefaultFormat => "d";
    }
}
