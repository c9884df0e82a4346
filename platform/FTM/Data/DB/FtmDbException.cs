using System;

namespace FTM.Data.DB
{
    /// <summary>A tree file could not be made or written.</summary>
    public class FtmDbException : Exception
    {
        public FtmDbException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
