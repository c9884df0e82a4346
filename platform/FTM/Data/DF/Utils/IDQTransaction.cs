using System;

namespace FTM.Data.DF.Utils
{
    /// <summary>A transaction on the open tree: disposing it without Commit rolls the changes back.</summary>
    public interface IDQTransaction : IDisposable
    {
        void Commit();
    }
}
