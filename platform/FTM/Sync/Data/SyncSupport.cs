using System;

namespace FTM.Sync.Data
{
    /// <summary>What an upload makes online: the tree's name and description, the file it comes from, and the rights.</summary>
    public class SyncImportOptions
    {
        public string TreeName { get; set; }

        public string TreeDescription { get; set; }

        public string FtmFullFilename { get; set; }

        public bool IsPublic { get; set; }

        public int TreeRights { get; set; }
    }

    /// <summary>A media file to upload: the desktop media ID, its file and the watermark to put on it.</summary>
    public class MediaUploaded
    {
        public MediaUploaded(int id, string path, object watermarkOptions)
        {
            Id = id;
            Path = path;
            WatermarkOptions = watermarkOptions;
        }

        public int Id { get; }

        public string Path { get; }

        public object WatermarkOptions { get; }

        /// <summary>The media's ID online, once uploaded.</summary>
        public string AmtId { get; set; }
    }

    /// <summary>The composite ID of a fact of the sync model: "personId:factId".</summary>
    public class FactComposite
    {
        public string PersonId { get; private set; }

        public string Id { get; private set; }

        public static string Create(string personId, string factId) => personId + ":" + factId;

        public bool ParseFact(string compositeId)
        {
            var parts = (compositeId ?? "").Split(':');
            PersonId = parts.Length == 2 ? parts[0] : null;
            Id = parts[parts.Length - 1];
            return !string.IsNullOrEmpty(Id);
        }
    }

    /// <summary>The composite ID of a citation of the sync model: "personId:citationId".</summary>
    public class CitationComposite
    {
        public string PersonId { get; private set; }

        public string Id { get; private set; }

        public static string Create(string personId, string citationId) => personId + ":" + citationId;

        public bool ParseCitation(string compositeId)
        {
            var parts = (compositeId ?? "").Split(':');
            PersonId = parts.Length == 2 ? parts[0] : null;
            Id = parts[parts.Length - 1];
            return !string.IsNullOrEmpty(Id);
        }
    }

    public static class ComparisonUtils
    {
        /// <summary>Equal when both are blank, or equal ignoring case and surrounding space (within maxLength characters when given).</summary>
        public static bool AreValuesEqual(string a, string b, int maxLength = 0)
        {
            a = (a ?? "").Trim();
            b = (b ?? "").Trim();
            if (maxLength > 0)
            {
                a = a.Length > maxLength ? a.Substring(0, maxLength) : a;
                b = b.Length > maxLength ? b.Substring(0, maxLength) : b;
            }
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
