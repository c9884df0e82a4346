using System;

namespace FTM.Shared
{
    /// <summary>Tells that media of the open tree changed or was deleted (MediaChanged, MediaDeleted).</summary>
    public class MediaEventArgs : EventArgs
    {
    }
}
