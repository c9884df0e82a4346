using System;

namespace FTM.Shared
{
    /// <summary>What the program knows of where it runs.</summary>
    public sealed class MyContext
    {
        public static MyContext Current { get; } = new MyContext();

        /// <summary>This computer's name, as backups record the machine they were made on.</summary>
        public string MachineName => Environment.MachineName;
    }
}
