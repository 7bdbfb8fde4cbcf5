/*
 * Holds a short and a long name as two settable strings, with no behavior.
 */
using System;

namespace telrizo.DTO
{
    public class CurrencyInfo
    {
        public String ShortName { get; set; }
        public String LongName { get; set; }
    }
}
