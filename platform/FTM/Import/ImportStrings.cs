/*
 * Supplies the fixed English texts that the import code shows in progress lines, error messages,
 * the import summary and the import log. Several are composite format strings whose numbered
 * placeholders the callers fill with string.Format; the texts without placeholders are shown as
 * they are.
 */
namespace FTM.Import
{
    /// <summary>The texts of imports and exports: progress lines, messages, summary and log.</summary>
    public static class ImportStrings
    {
        /// <summary>
        /// string.Format fills {0} with the name being imported: the file name in
        /// UnsupportedFormatImportProvider, or the tree name or database file in
        /// VeldaniaSyncImportProvider.
        /// </summary>
        public static string ImportTitle => "Importing {0}";
        public static string ImportErrorTitle => "Import Error";
        public static string AnalyzingFileProgress => "Analyzing the file...";
        /// <summary>
        /// {0} takes the percentage, so 42 gives "Importing: 42% complete".
        /// </summary>
        public static string ImportPercentComplete => "Importing: {0}% complete";
        public static string SavePercentComplete => "Saving: {0}% complete";
        public static string PackagingFilesProgress => "Packaging files: {0}% complete";
        public static string ConvertingFileToFormat => "Converting the file to {0}...";

        /// <summary>
        /// These labels carry no placeholder, unlike the ImportSummary texts further down that
        /// embed their count through {0}.
        /// </summary>
        public static string LabelFile => "File:";
        public static string LabelIndividuals => "Individuals:";
        public static string LabelFamilies => "Families:";
        public static string LabelSources => "Sources:";
        public static string LabelMedia => "Media:";
        public static string LabelOther => "Other records:";
        public static string LabelErrors => "Errors:";

        public static string OutOfMemoryMessage => "There is not enough memory to import this file. Close other programs and try again, or press Ctrl+Shift+I in the tree name box to import with less memory.";
        public static string ImportFailedUnknownErrorWarning => "The file could not be imported. It may be damaged or not of the format its name says.";
        public static string ImportFTWFailedUnknownErrorWarning => "The FTM file could not be imported. It may be damaged or of a version that cannot be imported.";
        /// <summary>
        /// UnsupportedFormatImportProvider fills {0} with the file name without its folder, and
        /// uses the result as both CriticalError and the ImportException message.
        /// </summary>
        public static string UnsupportedFileFormat => "The format of \"{0}\" is not supported; only GEDCOM files can be imported.";
        public static string ImportBooksNotAFtwFile => "Choose an FTM file (.ftw or .fbk) to import books from.";
        /// <summary>
        /// {0} is the number of books and {1} the number of items, in that order.
        /// </summary>
        public static string ImportBooksSuccessFormat => "{0} books with {1} items were imported.";

        public static string ImportSummaryTitle => "Import Summary";
        public static string ImportSummaryIndividuals => "Individuals: {0}";
        public static string ImportSummaryFamilies => "Families: {0}";
        public static string ImportSummarySources => "Sources: {0}";
        public static string ImportSummaryMedia => "Media: {0}";
        public static string ImportSummaryRecords => "Records: {0}";
        public static string ImportSummaryErrors => "Errors: {0}";
        public static string ImportSummaryTime => "Time: {0}";
        public static string ImportSummaryRate => "Rate: {0}";
        /// <summary>
        /// N0 formats the number with group separators and no decimals, so 12345.6 becomes "12,346"
        /// under an English culture.
        /// </summary>
        public static string RecordsPerSecond => "{0:N0} records per second";
        public static string SummaryImportedFile => "Imported file:";
        public static string SummaryTreeFile => "New tree:";
        public static string SummaryRecords => "Records:";
        public static string SummaryTime => "Time:";
        public static string SummaryRate => "Rate:";
        public static string SummaryViewLog => "View the import log";
        public static string SummaryOk => "OK";

        /// <summary>
        /// Takes three arguments in order {0}, {1}, {2}.
        /// </summary>
        public static string LogHeader => "Import of {0} into {1}, {2}";
        public static string LogMalformedLine => "Line {0}: not a GEDCOM line, skipped: {1}";
        /// <summary>
        /// VeldaniaSyncImportProvider passes 0 for {0}, since an online tree has no lines, then the
        /// GEDCOM-style tag for {1} and the missing online ID for {2}.
        /// </summary>
        public static string LogMissingRecord => "Line {0}: {1} refers to {2}, which the file does not hold.";
        public static string LogNotImported => "Line {0}: {1} was not imported.";
    }
}
