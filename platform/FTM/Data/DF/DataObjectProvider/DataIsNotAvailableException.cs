using System;

namespace FTM.Data.DF.DataObjectProvider
{
    /// <summary>The data asked for cannot be reached (its file or drive is gone).</summary>
    public class DataIsNotAvailableException : Exception
    {
        public DataIsNotAvailableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
