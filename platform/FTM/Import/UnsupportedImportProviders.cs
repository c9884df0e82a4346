using System.IO;
using System.Threading;
using FTM.Data;
using FTM.Data.NextDB;
using MyFamily.Shared.Interfaces;

namespace FTM.Import
{
    /// <summary>
    /// A file of another program's own format. This build has no description of these formats, so the import
    /// refuses the file with an ImportException (UnsupportedVersion), which the import dialogs report, and a
    /// CriticalError, on which they take away the tree file they made for it.
    /// </summary>
    public abstract class UnsupportedFormatImportProvider : ImportProvider
    {
        protected UnsupportedFormatImportProvider(string fileToImport)
            : base(fileToImport)
        {
        }

        /// <summary>Starts no log: nothing is imported that it could tell of.</summary>
        public override bool InitImport(ImportMode mode, IFtmDatabaseNext db, IDataService dataService, bool openLog = false)
        {
            return base.InitImport(mode, db, dataService, false);
        }

        public override ImportPreviewInfo GetImportPreviewInfo()
        {
            return new ImportPreviewInfo { Title = string.Format(ImportStrings.ImportTitle, Path.GetFileName(ImportFileName)), Maximum = 1 };
        }

        protected override bool Import(CancellationToken cancellationToken)
        {
            CriticalError = string.Format(ImportStrings.UnsupportedFileFormat, Path.GetFileName(ImportFileName));
            throw new ImportException(ImportExceptionType.UnsupportedVersion, CriticalError);
        }
    }

    /// <summary>An FTM for Windows family file (.ftw, .fbk).</summary>
    public class FTWImportProvider : UnsupportedFormatImportProvider
    {
        public FTWImportProvider(string fileToImport)
            : base(fileToImport)
        {
            ImportSource = ImportSource.FTW;
        }
    }

    /// <summary>The books of an FTM for Windows family file, added to the open tree.</summary>
    public class FTWImportBooksProvider : UnsupportedFormatImportProvider
    {
        public FTWImportBooksProvider(string fileToImport, DataManager dataManager)
            : base(fileToImport)
        {
            ImportSource = ImportSource.FTW;
        }
    }

    /// <summary>The files of other genealogy programs (.ftv, .paf, .pjc, .tmg, .uft, .uds, .leg, .fdb).</summary>
    public class XMLImportProvider : UnsupportedFormatImportProvider
    {
        public XMLImportProvider(string fileToImport)
            : base(fileToImport)
        {
        }
    }

    /// <summary>A person model file (.pm3).</summary>
    public class PersonModelImportProvider : UnsupportedFormatImportProvider
    {
        public PersonModelImportProvider(string fileToImport)
            : base(fileToImport)
        {
        }
    }

    /// <summary>The bulk import of a downloaded online tree; written with the online tree download.</summary>
    public abstract class VeldaniaSyncBulkImportProvider : ImportProvider
    {
        protected VeldaniaSyncBulkImportProvider(string fileToImport)
            : base(fileToImport)
        {
        }
    }
}
