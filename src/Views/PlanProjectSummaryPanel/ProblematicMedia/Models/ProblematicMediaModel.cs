/*
 * Wraps a failed sync media entity for display. ID, status text, attempt count and last attempt
 * date are read live from the entity. Name, path and error are plain properties set by the caller.
 */
using System;
using FTM.Data.DF.Sync.DataObjects;

namespace FTM.UI.PlanModule.Views.PlanProjectSummaryPanel.ProblematicMedia.Models
{
    public class ProblematicMediaModel
    {
        private MediaEntity _mediaEntity;

        public ProblematicMediaModel(MediaEntity media)
        {
            _mediaEntity = media;
        }

        public long ID
        {
            get
            {
                return _mediaEntity.Id;
            }
        }

        public string MediaName { get; set; }

        public string Path { get; set; }

        public string Error { get; set; }

        public string State
        {
            get
            {
                return _mediaEntity.Status.ToString();
            }
        }

        public int Attempt
        {
            get
            {
                return _mediaEntity.Attempts;
            }
        }

        public DateTime LastAttemptDate
        {
            get 
            {
                // Value is taken without a check, so this getter throws for an entity with no last
                // attempt date.
                return _mediaEntity.LastAttemptDate.Value;
            }
        }
    }
}
