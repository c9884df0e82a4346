using System;

namespace FTM.Shared
{
    /// <summary>Event arguments that carry one value.</summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }

    /// <summary>Raises an event when it has subscribers.</summary>
    public static class EventExtensions
    {
        public static void Raise(this EventHandler handler, object sender, EventArgs e = null)
        {
            handler?.Invoke(sender, e ?? EventArgs.Empty);
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            handler?.Invoke(sender, e);
        }
    }

    /// <summary>Asks the program to open a tree file; Relink names the file a linked tree is relinked to.</summary>
    public class OpenFtmFileEventArgs : EventArgs<Tuple<string, bool>>
    {
        public OpenFtmFileEventArgs(string fileName, bool flag, string relink)
            : base(Tuple.Create(fileName, flag))
        {
            Relink = relink;
        }

        public string Relink { get; }
    }
}
