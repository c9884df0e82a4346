/*
 * Each option is a separate bit, so the six Show and six Expand options combine with | and are
 * tested with &. None has no bits set.
 */
using System;

namespace FTM.UI.PlanModule
{
   [Flags]
   internal enum DashboardOptions
   {
      None = 0x00,
      ShowSubs = 0x01,
      ShowTrees = 0x02,
      ShowCommunity = 0x04,
      ShowConnect = 0x08,
      ShowFeeds = 0x10,
      ShowLinks = 0x20,
      ExpandSubs = 0x40,
      ExpandTrees = 0x80,
      ExpandCommunity = 0x100,
      ExpandConnect = 0x200,
      ExpandFeeds = 0x400,
      ExpandLinks = 0x800
   }
}
