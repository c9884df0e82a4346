/*
 * Drives a cloud tree download as a sequence of steps: lock the remote document, download its
 * database into a new local SQLite file, start media downloading, then send changes. Each step
 * method increments one shared step counter and raises CurrentStepChanged, so callers must invoke
 * them in that order. LockDocument resolves the document service that DownloadDocument later uses.
 * Dispose releases the lock and closes the database, and deletes the downloaded file unless
 * SendChanges has run.
 */
using FTM.Data.DB.SQLite;
using FTM.Services.Contracts;
using Sync.SMK.PageData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK;
using FTM.Data.DB;
using MyFamily.Shared.Interfaces;
using FTM.UI.PlanModule.ServiceContracts.Models;
using System.IO;
using FTM.Sync.Manager;
using Sync.SMK.Ancestry.ChangeLog;
using Sync.SMK.Merge;

namespace FTM.UI.PlanModule.SMKSyncEntities
{
    class SMKDownloadSyncEntity : ISMKDownloadSyncEntity, IDisposable
    {
        /// <summary>
        /// Set to 3 in the constructor and reported through StepsCount in every progress event.
        /// </summary>
        private int _stepsCount = 0;
        /// <summary>
        /// Starts at zero; each step method increments it before raising its event, so the first
        /// step reports 1.
        /// </summary>
        private int _currentStep;
        private string _stepDescription;
        private IDocumentsCloudService _docsSrv;
        private string _documentId;
        private IDocumentCloudService _docSrv;
        /// <summary>
        /// Set only by SendChanges; while false, Dispose deletes the file at _pathToFile.
        /// </summary>
        private bool _jobWasCompleted;
        private string _pathToFile;
        private SQLiteStorageProviderNext _sqliteProv;
        /// <summary>
        /// Lock handle returned by the document service; disposing it releases the lock.
        /// </summary>
        private IDisposable _dockLocker;

        public SMKDownloadSyncEntity(IDocumentsCloudService docsSrv, string documentId)
        {
            _docsSrv = docsSrv;
            _stepsCount = 3;
            _documentId = documentId;
        }

        public int StepsCount
        {
            get
            {
                return _stepsCount;
            }
        }

        public int CurrentStep
        {
            get
            {
                return _currentStep;
            }
        }

        public string StepDescription
        {
            get
            {
                return _stepDescription;
            }
        }

        public event EventHandler<ProgressInfo> ClarificationExecutionProgress;
        public event EventHandler<ProgressInfo> CurrentStepChanged;
        /// <summary>
        /// Must run before DownloadDocument, which uses the _docSrv resolved here; awaiting the
        /// lock lets cancellation abort the wait.
        /// </summary>
        public async Task LockDocument(CancellationToken cancelToken = default(CancellationToken))
        {
            _currentStep++;
            CurrentStepChanged?.Invoke(this, new ProgressInfo(_currentStep, StepsCount, "DEBUG: initiate smk cloud exchanging", default(int), default(int?)));

            _docSrv = _docsSrv.GetDocument(_documentId);
            _dockLocker = await _docSrv.LockDocument(cancelToken);
        }

        public async Task DownloadDocument(string pathToFile, CancellationToken cancelToken = default(CancellationToken))
        {
            _currentStep++;
            CurrentStepChanged?.Invoke(this, new ProgressInfo(_currentStep, StepsCount, "DEBUG: download db from smk cloud", default(int), default(int?)));

            // Creates a fresh SQLite file at the target path and adds the sync tables before the
            // cloud data is written into it.
            _sqliteProv = new SQLiteStorageProviderNext(pathToFile);
            ((IFtmFileDatabase)_sqliteProv).Create(true, false, true, false, false);
            _sqliteProv.IDatabaseManager().SyncManager.CreateTables();
            // The path is stored before the download is awaited, so if the download throws or is
            // cancelled, Dispose still finds and deletes the partial file.
            _pathToFile = pathToFile;
            await _docSrv.DownloadDatabase(_sqliteProv.IDatabaseManager(), cancellationToken: cancelToken);
        }

        public void InitiateDefferedMediaDownloading()
        {
            _currentStep++;
            CurrentStepChanged?.Invoke(this, new ProgressInfo(_currentStep, StepsCount, "DEBUG: initiate media downloading", default(int), default(int?)));
        }

        /// <summary>
        /// Only reports the step and marks the job complete; the list of changes is not read here.
        /// </summary>
        public async Task SendChanges(List<Change> ancestryChanges, CancellationToken cancelToken = default(CancellationToken))
        {
            _currentStep++;
            CurrentStepChanged?.Invoke(this, new ProgressInfo(_currentStep, StepsCount, "DEBUG: send changes to cloud", default(int), default(int?)));

            _jobWasCompleted = true;
        }

        #region IDisposable Support
        private bool _disposedValue = false;

        /// <summary>
        /// The _disposedValue flag makes repeated Dispose calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _dockLocker?.Dispose();
                    _dockLocker = null;

                    _sqliteProv?.Close();

                    if (!_jobWasCompleted)
                    {
                        if (_pathToFile != null)
                        {
                            try
                            {
                                // Failures to delete are swallowed so cleanup never throws out of
                                // Dispose.
                                File.Delete(_pathToFile);
                            }
                            catch { }
                        }
                    }
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
