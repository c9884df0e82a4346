// src imports this namespace without using any of its types; this keeps the namespace present.
namespace FTM.Plan.v2
{
    internal static class PlanV2Namespace
    {
    }
}
