/*
 * Builds a summary model of a local family-tree file (counts, home person and sex, icon, sync and
 * tree-vault state, size and dates) by picking a loader from the file's extension.
 * LoadDtoFamilyTree is the entry point: it reuses a model AltDSProvider returns for the same path,
 * or else dispatches to the GEDCOM, FTW, backup or database loader and saves what it gets.
 * Database files go through LoadVersionInfo to pick a file version, then LoadFromSqLite runs that
 * version's scalar queries from SQLiteCommandTextStorage and routes each answer through SetResult,
 * and LoadFromFileAttributes finishes the model. Backups are unzipped to a temp file that takes
 * the same database steps and is then deleted. Problems that don't stop loading go into the
 * model's Errors list, while cancellation reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using FTM.Data.DB;
using FTM.Import.Import.FTW;
using FTM.Import.StatReader;
using FTM.Data.NextDB.SQLite;
using FTM.Import.Model.Enums;
using FTM.Services.Contracts;
using FTM.Services;
using FTM.Shared;
using FTM.UI.PlanModule.SearchManager.Models;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using ICSharpCode.SharpZipLib.Zip;
using WebServiceProxies.AltDS;
using DbProviderFactory = FTM.Data.NextDB.DbProviderFactory;
using Utils = FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel.Utils;

namespace FTM.UI.PlanModule.SearchManager.DbInfoReader
{
    public class ProviderDB
    {
        /// <summary>
        /// Commands for the current database load, rebuilt by PrepareCommandsFor on each
        /// LoadFromSqLite call and disposed one by one as they run, so the list only holds usable
        /// commands between those two steps.
        /// </summary>
        private IReadOnlyList<KeyValuePair<CommandName, SQLiteCommand>> _commandRequests;

        /// <summary>
        /// Loads a backup archive: extracts the first tree document, reads it like a database file,
        /// then takes size, dates and name from the archive itself. Returns null if unzipping fails
        /// or the extracted file's version can't be read.
        /// </summary>
        private async Task<ILocalTreeInfoModel> LoadBackup(string path, CancellationToken ct)
        {
            string unzippedFtmFilePath = null;
            var result = new LocalTreeInfoModel
            {
                Group = LocalTreeGroup.Backup,
                TreeLocation = TreeLocation.Local
            };

            try
            {
                try
                {
                    ct.ThrowIfCancellationRequested();
                    unzippedFtmFilePath = await this.UnzipFtmFileAsync(path, ct);
                }
                catch (PasswordProtectedException)
                {
                    // A password-protected archive is not a failure: the path stays null, the
                    // database steps are skipped, and the model still gets the archive's file
                    // attributes.
                    result.PasswordProtected = true;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    this.WriteErrorToResult("Unzip Fail error \"" + ex.Message + "\"", result);
                    // The error is written into a model that is then discarded, so the caller only
                    // sees null.
                    return null;
                }

                // An empty path means the archive held no entry with a document extension; only
                // file attributes are then filled in.
                if (!string.IsNullOrEmpty(unzippedFtmFilePath))
                {
                    ct.ThrowIfCancellationRequested();
                    result = await LoadVersionInfo(unzippedFtmFilePath, result, ct);

                    if (result == null)
                    {
                        return null;
                    }

                    ct.ThrowIfCancellationRequested();
                    result = await this.LoadFromSqLite(unzippedFtmFilePath, ct, result);
                }

                // Runs after the database steps, so FilePath and TreeName end up naming the
                // archive, not the extracted temp file; FilePath is what LoadDtoFamilyTree
                // compares on the next load.
                result = this.LoadFromFileAttributes(path, result);
            }
            finally
            {
                //Clean after unpack .ftm file from backup archive
                try
                {
                    // Runs on every exit path, including cancellation and the early null returns,
                    // so the extracted copy never outlives this call; a failed delete is ignored.
                    if (!string.IsNullOrEmpty(unzippedFtmFilePath) && File.Exists(unzippedFtmFilePath))
                    {
                        File.Delete(unzippedFtmFilePath);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the extraction on a worker thread and returns the temp path of the first extracted
        /// document, or an empty string if the archive has none.
        /// </summary>
        private async Task<string> UnzipFtmFileAsync(string backupFilePath, CancellationToken ct)
        {
            string extractFtmFileFromBackup() {
                using (var zip = new ZipFile(File.OpenRead(backupFilePath)))
                {
                    for (var i = 0; i < zip.Count; i++)
                    {
                        ct.ThrowIfCancellationRequested();
                        var entry = zip[i];
                        // Entries are scanned in archive order, and the first file whose extension
                        // is in DocumentExtensions wins; any later documents are not looked at.
                        if (entry.IsFile && entry.CanDecompress)
                        {
                            var name = FileUtils.GetValidatedFilePath(entry.Name);
                            var ext = Path.GetExtension(name).ToLower();
                            if (Utils.DocumentExtensions.Contains(ext))
                            {
                                // Encryption is checked only on the matching document entry, so an
                                // encrypted entry of another type doesn't mark the archive as
                                // protected.
                                if (entry.IsCrypted)
                                {
                                    throw new PasswordProtectedException();
                                }

                                using (var stream = zip.GetInputStream(entry))
                                {
                                    // Only the file-name part of the entry is kept, so folders
                                    // inside the archive are not recreated under the temp
                                    // directory.
                                    var tempFileName = Path.Combine(FileUtils.GetNextTempDir(), Path.GetFileName(name));
                                    using (var fileStream = File.Create(tempFileName))
                                    {
                                        var streamRead = 0;
                                        // Copies in 40 KB chunks, checking the token before each
                                        // read, so a large entry can be cancelled partway; a read
                                        // of zero or less ends the copy.
                                        var buffer = new byte[40 * 1024];
                                        for (;;)
                                        {
                                            ct.ThrowIfCancellationRequested();
                                            var count = stream.Read(buffer, 0, buffer.Length);
                                            streamRead += count;
                                            if (count <= 0)
                                            {
                                                break;
                                            }
                                            fileStream.Write(buffer, 0, count);
                                        }

                                        fileStream.Close();
                                    }

                                    stream.Close();
                                    return tempFileName;
                                }
                            }
                        }
                    }

                    zip.Close();
                }
                // The empty string, not null, is what LoadBackup's IsNullOrEmpty check treats as
                // "no document found".
                return string.Empty;
            }
            // Passing the token lets Task.Run cancel the work if it hasn't started yet; once it
            // runs, the checks inside the loops do the cancelling.
            return await Task.Run(extractFtmFileFromBackup, ct);
        }

        /// <summary>
        /// Returns the model for any supported local file, or null on any failure except
        /// cancellation, which is rethrown. The extension is lower-cased first, so ".GED" and
        /// ".ged" take the same branch.
        /// </summary>
        public async Task<ILocalTreeInfoModel> LoadDtoFamilyTree(string path, CancellationToken token)
        {
            var extension = Path.GetExtension(path)?.ToLower();
            try
            {
                // A stored model is only reused when its FilePath matches this path exactly;
                // otherwise the file is read again and the new result is saved over it.
                var model = await AltDSProvider.LoadLocalTreeInfoModel(path);

                if (model != null && 
                    model.FilePath == path)
                    return model;

                // The branch order matters: backup and FTW extensions are checked before the
                // catch-all for supported non-document types, and anything left, documents
                // included, goes to the database loader.
                if (string.Equals(extension, ".ged"))
                {
                    model = LoadModelFromGedcom(path);
                }
                else if (Utils.BackupExtensions.Contains(extension))
                {
                    model = await LoadBackup(path, token);
                }
                else if (Utils.FtwExtensions.Contains(extension))
                {
                    model = await this.LoadModelFromFTW(path, token);
                }
                else if (!Utils.DocumentExtensions.Contains(extension) && Utils.LocalSupportedExtensions.Contains(extension))
                {
                    // Supported but not readable here: the model is marked Unsupported and carries
                    // only file attributes.
                    model = LoadFromFileAttributes(path, new LocalTreeInfoModel { FtmVersion = FTMFileVersion.Unsupported, TreeLocation = TreeLocation.Local });
                }
                else
                {
                    model = await this.LoadModel(path, token);
                }
                // The result is saved even when a loader returned null.
                AltDSProvider.SaveLocalTreeInfoModel(path, model);
                return model;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch
            {
                // Any other failure, including from AltDSProvider or the GEDCOM reader, is reduced
                // to a null model without an error text.
                return null;
            }
        }

        /// <summary>
        /// Static, so one permit is shared by every instance: only one connection creation or
        /// version read runs at a time across the process. Queries on an already created connection
        /// are not limited.
        /// </summary>
        private static readonly SemaphoreSlim Limiter = new SemaphoreSlim(1);
        /// <summary>
        /// Waits for the shared permit, creates the connection, and releases the permit even when
        /// creation throws; a cancel while waiting throws before anything is created.
        /// </summary>
        private static async Task<SQLiteConnection> GetConnection(string path, CancellationToken cancellationToken)
        {
            await Limiter.WaitAsync(cancellationToken);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                return ConnectionGenerator.Generate(path);
            }
            finally
            {
                Limiter.Release();
            }
        }

        /// <summary>
        /// The bool says whether a connection was obtained: (null, false) when it wasn't, (model,
        /// true) on success, and (null, true) when reading failed after connecting. A missing
        /// Versions table still gives an empty model with true.
        /// </summary>
        public async Task<(ILocalTreeVaultTreeInfoModel, bool)> LoadTreeVaultTreeInfo(string path, CancellationToken cancellationToken)
        {
            SQLiteConnection connection = null;
            try
            {
                connection = await GetConnection(path, cancellationToken);

                if (connection == null)
                {
                    return (null, false);
                }
            }
            catch
            {
                // This catch has no filter, so a cancel while waiting for the connection also
                // gives (null, false) instead of throwing.
                return (null, false);
            }

            try
            {
                var result = new LocalTreeVaultTreeInfoModel();

                using (connection)
                {
                    if (connection.IsTableExist(SQLiteCommandTextStorage.TreeVaultIdentifiersTable, false))
                    {
                        using (var cmd = new SQLiteCommand(SQLiteCommandTextStorage.SelectTreeVaultInfo, connection))
                        {
                            using (var reader = await cmd.ExecuteReaderAsync())
                            {
                                // Only the first row is read; the query itself limits to one row.
                                await reader.ReadAsync(cancellationToken);
                                cancellationToken.ThrowIfCancellationRequested();

                                if (reader.HasRows)
                                {
                                    // Columns are read by position, matching the order in
                                    // SelectTreeVaultInfo: sync id, merged version, pending job
                                    // id. A database null becomes an empty string.
                                    result.SyncId = !reader.IsDBNull(0) ? reader.GetString(0) : string.Empty;
                                    result.VersionMergedToTreeVault = !reader.IsDBNull(1) ? reader.GetString(1) : string.Empty;
                                    result.PendingJobId = !reader.IsDBNull(2) ? reader.GetString(2) : string.Empty;
                                }
                            }
                        }
                    }
                }

                return (result, true);
            }
            catch(OperationCanceledException)
            {
                throw;
            }
            catch
            {
                // Reaching here means the connection existed, so the second value stays true even
                // though no model is returned.
                return (null, true);
            }
        }

        /// <summary>
        /// Builds a GEDCOM model from the stat reader's counts and home person; a parse exception
        /// is not caught here and reaches LoadDtoFamilyTree, which returns null.
        /// </summary>
        private ILocalTreeInfoModel LoadModelFromGedcom(string path)
        {
            var gedcomStatReader = new GedcomStatReader(path);

            gedcomStatReader.Parse();
            var result = new LocalTreeInfoModel
            {
                Group = LocalTreeGroup.Gedcom,
                FtmVersion = FTMFileVersion.NONFTM_GEDCOM,
                PersonHome = gedcomStatReader.HomePerson,
                HomePersonSex = gedcomStatReader.HomePersonSex,
                PeopleCount = (uint) gedcomStatReader.Peoples,
                MediaCount = (uint) gedcomStatReader.Files,
                TreeLocation = TreeLocation.Local
            };
            result = LoadFromFileAttributes(path, result);

            return result;
        }

        /// <summary>
        /// Reads an FTW file on a worker thread and returns null when parsing reports failure or
        /// throws anything other than a cancel.
        /// </summary>
        private async Task<ILocalTreeInfoModel> LoadModelFromFTW(string path, CancellationToken ct)
        {
            try
            {
                return await Task.Run(() =>
                {
                    ct.ThrowIfCancellationRequested();

                    var result = new LocalTreeInfoModel
                    {
                        FtmVersion = FTMFileVersion.OLD_NONSQLVERSION,
                        Group = LocalTreeGroup.Document,
                        TreeLocation = TreeLocation.Local
                    };
                    var ftwReader = new FTWStatReader(path);
                    if (!ftwReader.Parse())
                    {
                        return null;
                    }
                    ct.ThrowIfCancellationRequested();

                    result.PersonHome = ftwReader.HomePerson;
                    result.PeopleCount = (uint) ftwReader.Peoples;

                    // Any sex value other than male or female, including values the switch doesn't
                    // list, becomes Other.
                    switch (ftwReader.HomePersonSex)
                    {
                        case MyFamily.Shared.Interfaces.Sex.Male:
                            result.HomePersonSex = SexType.Male;
                            break;
                        case MyFamily.Shared.Interfaces.Sex.Female:
                            result.HomePersonSex = SexType.Female;
                            break;
                        case MyFamily.Shared.Interfaces.Sex.Other:
                        default:
                            result.HomePersonSex = SexType.Other;
                            break;
                    }

                    // The cast gives the lambda one return type, so the null from a failed parse
                    // and the model both fit Task<ILocalTreeInfoModel>.
                    return (ILocalTreeInfoModel)this.LoadFromFileAttributes(path, result);
                }, ct);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                return null;
            }
        }

        /// <summary>
        /// The database path for tree documents: version first, then queries, then file attributes.
        /// An unreadable version stops it with null, while query failures only add entries to
        /// Errors.
        /// </summary>
        private async Task<ILocalTreeInfoModel> LoadModel(string path, CancellationToken cancellationToken)
        {
            var result = new LocalTreeInfoModel
            {
                Group = LocalTreeGroup.Document,
                TreeLocation = TreeLocation.Local
            };

            result = await LoadVersionInfo(path, result, cancellationToken);

            if (result == null)
            {
                return null;
            }

            result = await this.LoadFromSqLite(path, cancellationToken, result);

            result = LoadFromFileAttributes(path, result);

            return result;
        }

        /// <summary>
        /// Runs the version check under the shared Limiter, so it never overlaps a connection being
        /// created.
        /// </summary>
        private static async Task<LocalTreeInfoModel> LoadVersionInfo(string path, LocalTreeInfoModel modelBase, CancellationToken cancellationToken)
        {
            await Limiter.WaitAsync(cancellationToken);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                return LoadFtmVersion(path, modelBase);
            }
            finally
            {
                Limiter.Release();
            }
        }

        /// <summary>
        /// Tells DDA factories apart by name: "DDA3" gives true with version3 set, "DDA" gives true
        /// with version3 false, any other name gives false.
        /// </summary>
        private static bool IsDDAFactory(DbProviderFactory f, out bool version3)
        {
            if (f.Name == "DDA3")
            {
                version3 = true;
                return true;
            }

            version3 = false;
            return f.Name == "DDA";
        }

        /// <summary>
        /// Sets FtmVersion on the given model and returns it, or returns null if any step throws.
        /// DDA files also get counts and home person here from the factory's file info, which is
        /// why LoadFromSqLite skips them.
        /// </summary>
        private static LocalTreeInfoModel LoadFtmVersion(string path, LocalTreeInfoModel modelBase)
        {
            try
            {
                var ftmFactory = DbProviderFactory.GetFactoryForFile(path);
                if (IsDDAFactory(ftmFactory, out var version3))
                {
                    var fileInfo = ftmFactory.GetFileInfo(path);
                    modelBase.FtmVersion = version3 ? FTMFileVersion.DDA3 : FTMFileVersion.DDA;
                    modelBase.PeopleCount = (uint)fileInfo.PeopleCount;
                    modelBase.MediaCount = (uint)fileInfo.MediaCount;
                    modelBase.PersonHome = fileInfo.HomePersonName;
                }
                else
                {
                    var descriptor = ftmFactory.GetFileDescriptor(path);
                    // A descriptor equal to the default one counts as FTM2019 without its
                    // FileVersion being read. Otherwise the thresholds are tried from the highest
                    // down and the first one met wins, so a value above 20180213 is FTM2019 and
                    // one below 20130101 is OLD_NONSQLVERSION.
                    if (descriptor == DbProviderFactory.Default.FileDescriptor)
                    {
                        modelBase.FtmVersion = FTMFileVersion.FTM2019;
                    }
                    else if (descriptor.FileVersion >= 20180213)
                    {
                        modelBase.FtmVersion = FTMFileVersion.FTM2019;
                    }
                    else if (descriptor.FileVersion >= 20170505)
                    {
                        modelBase.FtmVersion = FTMFileVersion.FTM2017;
                    }
                    else if (descriptor.FileVersion >= 20160317)
                    {
                        modelBase.FtmVersion = FTMFileVersion.FTM2014_1;
                    }
                    else if (descriptor.FileVersion >= 20140204)
                    {
                        modelBase.FtmVersion = FTMFileVersion.FTM2014;
                    }
                    else if (descriptor.FileVersion >= 20130101)
                    {
                        modelBase.FtmVersion = FTMFileVersion.OLD_SQLITEVERSION;
                    }
                    else
                    {
                        modelBase.FtmVersion = FTMFileVersion.OLD_NONSQLVERSION;
                    }
                }
            }
            catch
            {
                return null;
            }

            return modelBase;
        }

        /// <summary>
        /// Fills counts, home person, icon, sync and tree-vault fields by running each prepared
        /// query on one connection. It returns the same model in every non-cancel case, partly
        /// filled if something failed.
        /// </summary>
        private async Task<LocalTreeInfoModel> LoadFromSqLite(string path, CancellationToken cancellationToken, LocalTreeInfoModel modelBase)
        {
            // These kinds get their data from the GEDCOM or DDA readers, so no queries are run.
            if (modelBase.FtmVersion == FTMFileVersion.NONFTM_GEDCOM || modelBase.FtmVersion == FTMFileVersion.DDA || modelBase.FtmVersion == FTMFileVersion.DDA3)
            {
                return modelBase;
            }

            // Must run before the loop: it replaces _commandRequests with fresh commands for this
            // version, since the previous ones were disposed.
            PrepareCommandsFor(modelBase.FtmVersion);

            SQLiteConnection connection = null;
            try
            {
                connection = await GetConnection(path, cancellationToken);

                // No connection means nothing to query; the model comes back as it was, without an
                // error entry.
                if (connection == null)
                {
                    return modelBase;
                }

                // Commands run in the order GetAllCommand yields them, so when two set the same
                // field the later one's value stays.
                foreach (var item in _commandRequests)
                {
                    // Each command gets the connection just before it runs and is disposed right
                    // after, so the list can't be run a second time.
                    using (var cmd = item.Value)
                    {
                        cmd.Connection = connection;
                        await this.LoadCommand(item, modelBase, cancellationToken);
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                }

                // Tree-vault identifiers are read only for FTM2019 files that have the Versions
                // table; other versions leave these fields unset.
                if (modelBase.FtmVersion == FTMFileVersion.FTM2019
                    && connection.IsTableExist(SQLiteCommandTextStorage.TreeVaultIdentifiersTable, false))
                {
                    using (var cmd = new SQLiteCommand(SQLiteCommandTextStorage.SelectTreeVaultIdentifiers, connection))
                    {
                        using (var reader = await cmd.ExecuteReaderAsync())
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            await reader.ReadAsync();
                            cancellationToken.ThrowIfCancellationRequested();

                            if (reader.HasRows)
                            {
                                // GetString throws on a database null; that lands in the catch
                                // below and is recorded as an error, keeping what was already
                                // filled.
                                modelBase.TreeVaultSyncID = reader.GetString(0);
                                modelBase.VersionMergedToTreeVault = reader.GetString(1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // Failures are recorded in Errors, and the partially filled model is still
                // returned. A cancel goes on to the caller.
                this.WriteErrorToResult("Open Connection Fail error \"" + ex.Message + "\"", modelBase);
            }
            finally
            {
                // The connection is closed and disposed only when its state isn't Closed.
                if (connection != null && connection.State != System.Data.ConnectionState.Closed)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return modelBase;
        }

        /// <summary>
        /// ToList makes the commands once, one per query text; they have no connection until
        /// LoadFromSqLite assigns it.
        /// </summary>
        private void PrepareCommandsFor(FTMFileVersion ftmVersion)
        {
            this._commandRequests = SQLiteCommandTextStorage.GetAllCommand(ftmVersion).Select
                (x => new KeyValuePair<CommandName, SQLiteCommand>(x.Key, new SQLiteCommand(x.Value))).ToList();
        }

        /// <summary>
        /// Adds size, creation and write times, tree name and path from the file system,
        /// overwriting any earlier values of these fields. A missing file changes nothing, and a
        /// failure to read adds an error instead of throwing.
        /// </summary>
        private LocalTreeInfoModel LoadFromFileAttributes(string path, LocalTreeInfoModel modelBase)
        {
            try
            {
                var fi = new FileInfo(path);
                if (fi.Exists)
                {
                    modelBase.Length = fi.Length;
                    modelBase.DateCreation = fi.CreationTime;
                    modelBase.DateModification = fi.LastWriteTime;
                    // The tree name is the file name without extension; for "Smith.ftm" it is
                    // "Smith".
                    modelBase.TreeName = Path.GetFileNameWithoutExtension(path);
                    modelBase.FilePath = path;
                }
            }
            catch
            {
                this.WriteErrorToResult("Read attributes from file " + path, modelBase);
            }

            return modelBase;
        }

        /// <summary>
        /// Runs one scalar query and always hands the outcome to SetResult. A database error
        /// becomes an error entry; any other exception still goes through SetResult with a name
        /// that matches no case, so nothing is written, and then reaches LoadFromSqLite.
        /// </summary>
        private async Task LoadCommand(KeyValuePair<CommandName, SQLiteCommand> item, LocalTreeInfoModel modelBase, CancellationToken token)
        {
            object res = null;
            // The name stays ErrorCode unless the query succeeds or fails with a database error, so
            // a failed query is reported with its own command name.
            var name = CommandName.ErrorCode;
            var isError = false;

            try
            {
                token.ThrowIfCancellationRequested();
                // The token is checked only before the call; the query itself is not given it.
                res = await item.Value.ExecuteScalarAsync();
                name = item.Key;
            }
            catch (DbException ex)
            {
                res = ex.ErrorCode;
                name = item.Key;
                isError = true;
            }
            finally
            {
                this.SetResult(res, name, modelBase, isError);
            }
        }

        /// <summary>
        /// Converts one scalar answer into the model field chosen by the command name. Conversion
        /// errors become error entries, so one bad value doesn't stop the other queries.
        /// </summary>
        private void SetResult(object response, CommandName name, LocalTreeInfoModel result, bool isError)
        {
            // For a database error the response holds the error code, not a value, so it is only
            // reported.
            if (isError)
            {
                string errorDesription = $"DBException code {Convert.ToInt32(response)} request {name.ToString()}";
                this.WriteErrorToResult(errorDesription, result);
                return;
            }

            try
            {
                switch (name)
                {
                    case CommandName.PersonHome:
                        result.PersonHome = Convert.ToString(response);
                        break;
                    case CommandName.PeopleCount:
                        // A null answer (no row) converts to 0, while a database null throws
                        // InvalidCastException and is recorded below.
                        result.PeopleCount = Convert.ToUInt32(response);
                        break;
                    case CommandName.MediaCount:
                        result.MediaCount = Convert.ToUInt32(response);
                        break;
                    case CommandName.AncestryState:
                        // The query counts tables named Sync_ followed by anything; the ESCAPE
                        // makes the underscore literal. Any nonzero count means linked to
                        // Ancestry.
                        result.AncestryInSync = Convert.ToUInt32(response) != 0;
                        break;
                    case CommandName.DateModification:
                        result.DateModification = Convert.ToDateTime(response);
                        break;
                    case CommandName.FamilySearchState:
                        result.FamilySearchLinked = Convert.ToUInt32(response) != 0;
                        break;
                    case CommandName.Icon:
                        result.IconBase64 = Convert.ToString(response);
                        break;
                    case CommandName.IconOlderVersion:
                        if (response is byte[] data)
                        {
                            result.IconBase64 = ImageUtils.GetBase64FromByteArray(data, false);
                        }

                        break;
                    case CommandName.TreeName:
                        result.TreeName = Convert.ToString(response);
                        break;
                    case CommandName.TreeVaultState:
                        // Only the text "1", after trimming, counts as on; "true" or "01" would
                        // count as off.
                        result.TreeVaultOn = Convert.ToString(response).Trim().Equals("1");
                        break;
                    case CommandName.HomePersonSex:
                        // Enum.TryParse also takes numeric text, so "1" maps to whichever SexType
                        // has that value; text that fails to parse gives Other.
                        result.HomePersonSex = Enum.TryParse(Convert.ToString(response), out SexType sexType) ? sexType : SexType.Other;
                        break;

                    case CommandName.HomePersonSexOlderVersion:
                        switch (FTM.Shared.Utils.TranslateSex(Convert.ToString(response)))
                        {
                            case MyFamily.Shared.Interfaces.Sex.Male:
                                result.HomePersonSex = SexType.Male;
                                break;
                            case MyFamily.Shared.Interfaces.Sex.Female:
                                result.HomePersonSex = SexType.Female;
                                break;
                            case MyFamily.Shared.Interfaces.Sex.Other:
                            default:
                                result.HomePersonSex = SexType.Other;
                                break;
                        }

                        break;
                    case CommandName.AncestryTreeName:
                        result.AncestryTreeName = Convert.ToString(response);
                        break;
                    case CommandName.AncestryTreeId:
                        // A null answer gives 0 here, the same as for the counts.
                        result.AncestryTreeId = Convert.ToInt32(response);
                        break;
                }
            }
            catch (FormatException)
            {
                this.WriteErrorToResult($"Format Exception {name}", result);
            }
            catch (InvalidCastException)
            {
                this.WriteErrorToResult($"Invalid Cast Exception {name}", result);
            }
            catch (OverflowException)
            {
                this.WriteErrorToResult($"Overflow Exception {name}", result);
            }
        }

        /// <summary>
        /// Appends an error, creating the list on first use, so Errors stays null for a model with
        /// no problems.
        /// </summary>
        private void WriteErrorToResult(string error, LocalTreeInfoModel modelBase)
        {
            if (modelBase.Errors == null)
            {
                modelBase.Errors = new List<string>();
            }

            modelBase.Errors.Add(error);
        }

        /// <summary>
        /// Marker used only to tell LoadBackup that the tree document in the archive is encrypted.
        /// </summary>
        private class PasswordProtectedException : ApplicationException
        {
            public PasswordProtectedException() { }
        }
    }

    /// <summary>
    /// Holds the query texts; each scalar query's first column is what SetResult converts.
    /// </summary>
    internal static class SQLiteCommandTextStorage
    {
        /// <summary>
        /// Name of the table that both tree-vault queries read from; its existence is checked
        /// before they run.
        /// </summary>
        public const string TreeVaultIdentifiersTable = "Versions";

        /// <summary>
        /// Lazy iterator yielding command name and query text pairs for a file version. Media and
        /// people counts come for every version; the rest depends on version, and the same name can
        /// be yielded more than once.
        /// </summary>
        public static IEnumerable<KeyValuePair<CommandName, string>> GetAllCommand(FTMFileVersion ftmVersion)
        {
            yield return new KeyValuePair<CommandName, string>(CommandName.MediaCount, "select count() from mediafile");

            yield return new KeyValuePair<CommandName, string>(CommandName.PeopleCount, "select count() from person");

            // For FTM2014 and FTM2014_1 this home-person query is followed later by the
            // older-version one below.
            if (ftmVersion == FTMFileVersion.FTM2014 || ftmVersion == FTMFileVersion.FTM2014_1)
            {
                yield return new KeyValuePair<CommandName, string>(CommandName.PersonHome,
                    "SELECT coalesce(Fact.Text, Person.Name, '') FROM Person JOIN Fact ON Fact.ID = Person.NameFactID WHERE Person.ID IN (SELECT StringValue FROM Setting WHERE Name IS 'HomePerson' LIMIT 1)");
            }

            if (ftmVersion == FTMFileVersion.FTM2019 || ftmVersion == FTMFileVersion.FTM2019 
                || ftmVersion == FTMFileVersion.FTM2017)
            {
                // FTM2017 gets these sync queries and then also the older-version icon, sex and
                // home-person queries further down.
                yield return new KeyValuePair<CommandName, string>(CommandName.AncestryState,
                    "SELECT count(*) as cnt FROM sqlite_master WHERE type = 'table' and name LIKE 'Sync$_%' ESCAPE '$'");
                yield return new KeyValuePair<CommandName, string>(CommandName.AncestryTreeName,
                    "SELECT TreeName FROM Sync_State LIMIT 1");
                yield return new KeyValuePair<CommandName, string>(CommandName.AncestryTreeId,
                    "SELECT TreeId FROM Sync_State LIMIT 1");
                yield return new KeyValuePair<CommandName, string>(CommandName.FamilySearchState,
                    "select count(ID) from fact where facttypeid = 92");
                yield return new KeyValuePair<CommandName, string>(CommandName.TreeVaultState,
                    "Select StringValue from Setting where name == 'TreeVaultAutoBackup'");

                if (ftmVersion == FTMFileVersion.FTM2019 || ftmVersion == FTMFileVersion.FTM2019 )
                {
                    yield return new KeyValuePair<CommandName, string>(CommandName.Icon,
                        "Select StringValue from Setting where name == 'HomePersonPicture'");
                    yield return new KeyValuePair<CommandName, string>(CommandName.HomePersonSex,
                        "Select StringValue from Setting where name == 'HomePersonSex'");
                    yield return new KeyValuePair<CommandName, string>(CommandName.PersonHome,
                        "Select StringValue from Setting where name == 'HomePersonName'");
                }
            }
            
            // Every version except FTM2019 reads icon, sex and home person from the Person and
            // MediaFile tables.
            if (ftmVersion != FTMFileVersion.FTM2019 && ftmVersion != FTMFileVersion.FTM2019)
            {
                yield return new KeyValuePair<CommandName, string>(CommandName.IconOlderVersion,
                    "SELECT Thumbnail FROM MediaFile WHERE ID IN (SELECT PreferredMediaFileID FROM Person WHERE ID IN (SELECT StringValue FROM Setting WHERE name is 'HomePerson'))");
                yield return new KeyValuePair<CommandName, string>(CommandName.HomePersonSexOlderVersion,
                    "SELECT Person.Sex FROM Person WHERE Person.ID IN (SELECT StringValue FROM Setting WHERE Name IS 'HomePerson' LIMIT 1)");
                yield return new KeyValuePair<CommandName, string>(CommandName.PersonHome,
                    "SELECT coalesce(Fact.Text, Person.FullName, '') FROM Person JOIN Fact ON Fact.ID = Person.NameFactID WHERE Person.ID IN (SELECT StringValue FROM Setting WHERE Name IS 'HomePerson' LIMIT 1)");
            }
        }

        /// <summary>
        /// Reader indices in LoadFromSqLite depend on this column order: sync id first, merged
        /// version second.
        /// </summary>
        public static readonly string SelectTreeVaultIdentifiers = "Select TreeVaultSyncID, VersionMergedToTreeVault from Versions LIMIT 1";

        /// <summary>
        /// Like the query above plus the pending job id as a third column; LoadTreeVaultTreeInfo
        /// reads all three by position.
        /// </summary>
        public static readonly string SelectTreeVaultInfo = "Select TreeVaultSyncID, VersionMergedToTreeVault, TreeVaultPendingJobID from Versions LIMIT 1";
    }
}
