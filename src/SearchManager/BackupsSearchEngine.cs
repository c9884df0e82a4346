/*
 * Lists cloud backup documents for the search manager and maps each to a display model. GetTrees
 * yields nothing when the cloud service is not logged in, otherwise it fetches the document list
 * synchronously and passes on only documents whose database is uploaded. MakeDtoModel copies the
 * document's names, dates, counts and home-person data into a TreeVaultInfoModel. CloudSyncService
 * must be set before either method runs.
 */
using FTM.Services;
using FTM.Sync.Model.SMK;
using FTM.UI.PlanModule.SearchManager.Interfaces;
using FTM.UI.PlanModule.SearchManager.Models;
using FTM.UI.PlanModule.ServiceContracts.Models;
using FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel;
using Sync.SMK;
using Sync.SMK.FTMCloud;
using Sync.SMK.FTMCloud.Model;
using System;
using System.Collections.Generic;
using System.Threading;

namespace FTM.UI.PlanModule.SearchManager
{
    class BackupsSearchEngine : SearchEngineBaseGeneric<DocumentGetResponse>
    {
        internal ICloudSyncService CloudSyncService { private get; set; }

        protected override string GetTreeName(DocumentGetResponse treeInfo)
        {
            return treeInfo.DocName;
        }

        protected override IEnumerable<DocumentGetResponse> GetTrees(CancellationToken cancellationToken)
        {
            if(!CloudSyncService.IsLoggedIn)
                yield break;

            // Blocks on the asynchronous call with Result, so the iterator's caller waits for the
            // whole list before the first document is yielded.
            var documents = CloudSyncService.Documents.GetListOfDocuments(TimeSpan.Zero, cancellationToken).Result;
            foreach (var document in documents)
            {
                // Null entries and documents not flagged as uploaded are skipped; the comparison
                // with true treats a missing value as not uploaded.
                if (document?.DatabaseAlreadyUploaded != true) continue;
                yield return document;
            }
        }

        protected override ITreeInfoModelBase MakeDtoModel(DocumentGetResponse treeInfo, CancellationToken cancellationToken)
        {
            var model = new TreeVaultInfoModel
            {
                TreeName = treeInfo.DocName,
                DateModification = treeInfo.ModifyDate,
                DateCreation = treeInfo.CreateDate,
                PeopleCount = (uint)treeInfo.PersonsCount,
                MediaCount = (uint)treeInfo.MediaCount,
                PersonHome = treeInfo.HomePerson,
                DocumentId = treeInfo.SyncId,
                IconBase64 = treeInfo.HomePersonPicture,
                Size = Utils.GetTreeSize(treeInfo)
            };
            SexType sex;
            // The sex value is parsed from its text into SexType; text that does not parse falls
            // back to default(SexType) instead of throwing.
            model.HomePersonSex = Enum.TryParse<SexType>(treeInfo.HomePersonSex.ToString(), out sex) ? sex : default(SexType);
            model.LastMachine = treeInfo.LastMachine;
            model.LastFileLocationUri = treeInfo.LastFileLocationURI;
            return model;
        }
    }
}
