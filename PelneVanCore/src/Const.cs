/*
 * Exposes one shared read-only DateTime, since DateTime cannot be a const field.
 */
using System;

namespace PelneVan.Core;
public static class Const
{
    public static readonly DateTime BeginOfTime = new DateTime(2001, 1, 1);
}
