// Stand-in for the cloud backup store's billing (a server): the signed-in user's subscription. It answers
// unpaid (no paid plan, media not allowed, the free capacity) unless a test's own SetPlan call says otherwise;
// the used sizes are summed from the documents in the store.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sync.SMK.FTMCloud.Model;

namespace Sync.SMK.FTMCloud
{
    public class UserProfileService : IUserProfileService
    {
        /// <summary>The capacity of the free plan, in kilobytes (2 GB).</summary>
        public const int FreeCapacityKb = 2 * 1024 * 1024;

        /// <summary>The capacity of the largest plan, in kilobytes (50 GB).</summary>
        public const int DeadLimitKb = 50 * 1024 * 1024;

        private int _capacityKb = FreeCapacityKb;
        private bool _mediaAllowed;

        public bool? IsGuestAccount => false;

        public bool? IsMediaAllowed => _mediaAllowed;

        public event EventHandler<bool?> IsMediaAllowedChanged;

        public event EventHandler<bool?> IsExpiredChanged;

        public bool? IsExpired => false;

        public bool? IsTrialAccount => false;

        public bool? IsClientOutOfDate => false;

        public string ClientOutOfDateDetailsUrl => null;

        public string UserSubscriptionTitle => _capacityKb > FreeCapacityKb ? "PAID" : null;

        public SubscriptionService SubscriptionService { get; } = new SubscriptionService();

        public Task UpdateIsExpired(CancellationToken cancellationToken) => Task.FromResult(0);

        /// <summary>For tests only: a paid plan with this capacity and media allowance.</summary>
        public void SetPlan(int capacityKb, bool mediaAllowed)
        {
            _capacityKb = capacityKb;
            if (_mediaAllowed == mediaAllowed)
                return;
            _mediaAllowed = mediaAllowed;
            IsMediaAllowedChanged?.Invoke(this, mediaAllowed);
        }

        public Task<UserSizeResponse> GetUserSizeAsync(TimeSpan maxAge, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var documents = Directory.Exists(CloudSyncService.UserFolder)
                    ? Directory.GetFiles(CloudSyncService.UserFolder, "*.json").Select(f => JsonConvert.DeserializeObject<DocumentGetResponse>(File.ReadAllText(f))).ToList()
                    : new System.Collections.Generic.List<DocumentGetResponse>();
                return new UserSizeResponse
                {
                    MaxSizeAvailable = _capacityKb,
                    DeadLimitSize = DeadLimitKb,
                    DocumentsDBSize = (int)documents.Sum(d => d.DBSize),
                    DocumentsMediaSize = (int)documents.Sum(d => d.MediaSize),
                    AlbumWalkMediaSize = 0
                };
            }, cancellationToken);
        }
    }
}
