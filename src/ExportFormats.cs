/*
 * Lists export targets by name. No values are given, so members number from zero in declared
 * order, and reordering changes each member's number.
 */
using FTM.Data;

namespace FTM.UI.PlanModule
{
    enum ExportFormats
    {
        FTM2019,
        FTM2019_v24_0,
        FTM2017,
        FTM2017_23,
        FTM2014_1,
        FTM2014,
        FTM2012,
        FTM2011,
        FTM2010,
        FTM2008_2009,
        Gedcom555,
        Gedcom551,
        GedcomFTM16,
        GedcomAncestry,
        GedcomMyCanvas,
        VeldaniaSyncBulk,
        VeldaniaSyncIncremental,
    }
}
