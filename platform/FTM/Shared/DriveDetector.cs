using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace FTM.Shared
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    public class DriveDetectorEventArgs : EventArgs
    {
        public DriveDetectorEventArgs(string drive)
        {
            Drive = drive;
        }

        /// <summary>The root of the drive that came or went, e.g. "E:\".</summary>
        public string Drive { get; }
    }

    /// <summary>
    /// Tells when a drive (a USB stick, a disc) comes or goes: it looks at the logical drives every two
    /// seconds, on a thread of its own, and raises its events there.
    /// </summary>
    public sealed class DriveDetector
    {
        private readonly Timer _timer;
        private string[] _drives;

        private DriveDetector()
        {
            _drives = Directory.GetLogicalDrives();
            _timer = new Timer(state => Poll(), null, 2000, 2000);
        }

        public static DriveDetector Instance { get; } = new DriveDetector();

        public event DriveDetectorEventHandler DeviceArrived;

        public event DriveDetectorEventHandler DeviceRemoved;

        /// <summary>
        /// Stops asking to be told before a drive is removed. This detector holds no file open on a
        /// drive to be asked, so removing a drive is never held up by it.
        /// </summary>
        public void DisableQueryRemove()
        {
        }

        private void Poll()
        {
            string[] drives = Directory.GetLogicalDrives();
            string[] before = Interlocked.Exchange(ref _drives, drives);
            foreach (string drive in drives.Except(before))
                DeviceArrived?.Invoke(this, new DriveDetectorEventArgs(drive));
            foreach (string drive in before.Except(drives))
                DeviceRemoved?.Invoke(this, new DriveDetectorEventArgs(drive));
        }
    }
}
