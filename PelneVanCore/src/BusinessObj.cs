/*
 * Declares business state flags and the state and version members a business object exposes.
 */
using System;

namespace PelneVan.Core;
[Flags]
public enum BusinessStates
{
    /// <summary>
    /// Zero means no flag set, so HasFlag(Created) is always true.
    /// </summary>
    Created = 0,
    Modified = 0x1,
    Deleted = 0x200
}
public interface IBusinessObject
{
    int StateI { get; set; }
    BusinessStates State { get; set; }
    int Version { get; set; }
}
