/*
 * Pairs a relationship conflict with the child it concerns, passing its Ftm and Amt sides to the
 * base constructor.
 */
using FTM.Sync.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    class ChildConflict : RelationshipConflict
    {
        public IChild Child { get; set; }

        public ChildConflict(RelationshipConflict relationshipConflict, IChild child)
            : base(relationshipConflict.Ftm, relationshipConflict.Amt)
        {
            Child = child;
        }
    }
}
