// Stand-in for the composite UI framework (not served by any registry): event arguments that carry one value.
using System;

namespace Microsoft.Practices.CompositeUI.Utility
{
    public class DataEventArgs<TData> : EventArgs
    {
        public DataEventArgs(TData data)
        {
            Data = data;
        }

        public TData Data { get; }
    }
}
