// Stand-in for the composite UI framework (not served by any registry): a WorkItem's workspaces by name, looked up through the parent WorkItems.
using System;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.CompositeUI
{
    public class WorkspaceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, IWorkspace> _workspaces = new Dictionary<string, IWorkspace>();

        internal WorkspaceCollection(WorkItem owner)
        {
            _owner = owner;
        }

        // The named workspace of this WorkItem or the nearest parent that has it; null when none has.
        public IWorkspace this[string name]
        {
            get
            {
                for (var w = _owner; w != null; w = w.Parent)
                    lock (w.Workspaces._workspaces)
                        if (w.Workspaces._workspaces.TryGetValue(name, out var workspace))
                            return workspace;
                return null;
            }
        }

        public void Add(IWorkspace workspace, string name)
        {
            if (workspace == null) throw new ArgumentNullException(nameof(workspace));
            lock (_workspaces) _workspaces.Add(name, workspace);
        }
    }
}
