// Stand-in for XPBurn, the IMAPI CD-burner wrapper (not served by any registry): a device. This machine
// has no CD recorder, so the recorder list is empty and a burn fails at once.
using System;
using System.Collections;
using System.Threading;

namespace XPBurn
{
    public delegate void NotifyCDProgress(int nCompletedSteps, int nTotalSteps);

    public delegate void NotifyCompletionStatus(uint status);

    public class XPBurnCD
    {
        private readonly ArrayList _files = new ArrayList();

        public event NotifyCDProgress AddProgress;

        public event NotifyCDProgress BlockProgress;

        public event NotifyCompletionStatus BurnComplete;

        /// <summary>The device names of the CD recorders: none here.</summary>
        public ArrayList RecorderDrives => new ArrayList();

        public bool IsError { get; private set; }

        /// <summary>Puts a file on the list to burn, under its name on the disc.</summary>
        public void AddFile(string fileName, string fileNameOnCD)
        {
            _files.Add(new DictionaryEntry(fileName, fileNameOnCD));
        }

        /// <summary>Burns the listed files on a thread; without a recorder it throws.</summary>
        public Thread RecordDisc(bool simulate, bool ejectAfterBurn)
        {
            IsError = true;
            throw new InvalidOperationException("There is no CD recorder on this computer.");
        }
    }
}
