using System;
using System.Collections.Generic;

namespace FTM.Data.DB
{
    /// <summary>A tree file: created, opened, saved and closed as a whole.</summary>
    public interface IFtmFileDatabase
    {
        string FileName { get; }

        bool IsOpen { get; }

        /// <summary>The file is opened read-only (a read-only file, or a read-only provider).</summary>
        bool IsReadOnly { get; }

        /// <summary>Creates a new tree file with every view, replacing nothing.</summary>
        bool Create();

        /// <summary>
        /// Creates a new, open tree: false (nothing done) when a file is already there, unless forceupdate
        /// replaces it. The views are SQL views of the tree (PersonView, AncestorView, RelativeView). An
        /// in-memory tree is written to FileName by ForceSaveFromMemory2File. Throws FtmDbException when
        /// the file cannot be made.
        /// </summary>
        bool Create(bool forceupdate, bool createPersonView, bool createAncestorView, bool createRelativeView, bool useMemoryDatabase);

        /// <summary>Opens the file; false when it is missing or not a tree. exclusive keeps other connections out until Close.</summary>
        bool Open(bool exclusive);

        void Close();

        /// <summary>Closes the tree and deletes its file.</summary>
        void Delete();

        /// <summary>
        /// Writes an in-memory tree to FileName (replacing the file) and goes on with the file. progress gets
        /// the percent done and answers whether to go on; stopped, the file is removed and false returned.
        /// </summary>
        bool ForceSaveFromMemory2File(Func<int, bool> progress);

        /// <summary>Adds the indexes (an import leaves them out of an in-memory tree until it is done).</summary>
        void IndexTables();

        /// <summary>The parts of the open file that other layers keep in it (sync, sticky notes, filters).</summary>
        DatabaseManager IDatabaseManager();

        /// <summary>Checks the open file (extended: every page, row and index); the problems found, none when it is sound.</summary>
        IList<string> CheckIntegrity(bool extended);

        /// <summary>Rebuilds the open file without its free space (SQLite VACUUM), and first its indexes when rebuildIndexes.</summary>
        void Compact(bool rebuildIndexes);
    }
}
