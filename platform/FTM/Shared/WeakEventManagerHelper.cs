namespace FTM.Shared
{
    /// <summary>Turns off, for a long export, the program's weak event handling (its listeners are not told meanwhile).</summary>
    public static class WeakEventManagerHelper
    {
        public static bool IsDisabled { get; set; }
    }
}
