// Stand-in for the composite UI framework (not served by any registry): the command type of WorkItem.Commands, which can pass arguments to its handlers.
using System;
using Microsoft.Practices.CompositeUI.Commands;

namespace Microsoft.Practices.SmartClient.Library.Commands
{
    public class MyCommand : Command
    {
        // Runs the handlers with these arguments (e.g. a CancelEventArgs a handler may set).
        public void Execute(EventArgs e) => Invoke(e ?? EventArgs.Empty);
    }
}
