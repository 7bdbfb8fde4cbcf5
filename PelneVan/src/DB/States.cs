/*
 * Combinable flag states; Created, being zero, means no other flag is set.
 */
using System;

namespace PelneVan.DB
{
    [Flags]
    public enum States
    {
        Created = 0,
        Edited = 1,
        Archived = 2,
        Disabled = 4,
        Deleted = 8
    }
}
