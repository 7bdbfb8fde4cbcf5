/*
 * Static testers that each check one text data field against a compact filter string and return
 * Pass, Fail, DataNotAvailable or FilterSyntaxError. Every method works in the same order: the
 * uppercased filter is parsed with a regular expression and rejected unless the match covers the
 * whole filter, then null or "NA" data is reported as not available, then each filter part that is
 * present narrows the result. A filter part that is left out accepts any value.
 * Global.FrameTesters exposes these methods by code name.
 */
using System;
using System.Text.RegularExpressions;

namespace TELTATIX
{
    public static class FrameTesters
    {
        public static TestResult SUD(string filter, string data)
        {
            // Both groups may be empty, so the pattern always matches at position 0, and only the
            // length comparison rejects leftover characters; an empty filter therefore passes all
            // available data.
            var m = Regex.Match(filter.ToUpper(), @"([123]*)([USDP]*)");
            if (!m.Success || m.Value.Length != filter.Length) return TestResult.FilterSyntaxError;
            
            // Two characters are read below, the first against the digit set and the second
            // against the letter set; for filter "12U", data "2U" passes while "3U" and "2D" fail.
            // Data is not uppercased, so a lowercase data letter never matches.
            if (string.IsNullOrEmpty(data) || data.Length < 2 || data == "NA") return TestResult.DataNotAvailable;

            if (m.Groups[1].Value.Length > 0 && m.Groups[1].Value.IndexOf(data.Substring(0, 1)) <= -1)
                return TestResult.Fail;
            if (m.Groups[2].Value.Length > 0 && m.Groups[2].Value.IndexOf(data.Substring(1, 1)) <= -1)
                return TestResult.Fail;

            return TestResult.Pass;
        }

        public static TestResult PUD(string filter, string data)
        {
            // Group 1 lists accepted first characters, and groups 2 to 4 give an exact number or
            // an inclusive range such as "10-20". The greedy digit group leaves group 4 empty when
            // there is no dash, and a dash missing a number on either side is a syntax error.
            var m = Regex.Match(filter.ToUpper(), @"([USDP]*)([0-9]*)([\-]{0,1})([0-9]*)");
            if (!m.Success || m.Value.Length != filter.Length || 
                (m.Groups[3].Value.Length > 0 && m.Groups[2].Value.Length * m.Groups[4].Value.Length == 0)) return TestResult.FilterSyntaxError;

            if (string.IsNullOrEmpty(data) || data.Length < 2 || data == "NA") return TestResult.DataNotAvailable;

            if (m.Groups[1].Value.Length > 0)
            {
                if (m.Groups[1].Value.IndexOf(data.Substring(0, 1)) < 0) return TestResult.Fail;
            }

            if (m.Groups[2].Value.Length > 0)
            {
                int percent;
                // Everything after the first character must parse as an integer, and an unparsable
                // tail counts as Fail, not as missing data. For "U10-20", data "U15" passes and
                // "U25" fails.
                if (!int.TryParse(data.Substring(1), out percent)) return TestResult.Fail;

                if (m.Groups[4].Value.Length > 0)
                {
                    if (!(int.Parse(m.Groups[2].Value) <= percent && percent <= int.Parse(m.Groups[4].Value)))
                        return TestResult.Fail;
                }
                else
                {
                    if (int.Parse(m.Groups[2].Value) != percent)
                        return TestResult.Fail;
                }
            }

            return TestResult.Pass;
        }

        public static TestResult MUD(string filter, string data)
        {
            // Filter parts in order: allowed digits (1), allowed letters (2), required sign (3),
            // number or range for the signed value (4 to 6), required comparison mark (7), and
            // number or range for the value after it (8 to 10). Each dash needs a number on both
            // sides.
            var m = Regex.Match(filter.ToUpper(), @"([1-3]*)([USDPN]*)([\+\-]{0,1})([0-9]*)([\-]{0,1})([0-9]*)([<>]{0,1})([0-9]*)([\-]{0,1})([0-9]*)");
            if (!m.Success || m.Value.Length != filter.Length || 
                (m.Groups[5].Value.Length > 0 && m.Groups[4].Value.Length * m.Groups[6].Value.Length == 0) ||
                (m.Groups[9].Value.Length > 0 && m.Groups[8].Value.Length * m.Groups[10].Value.Length == 0)) return TestResult.FilterSyntaxError;

            if (string.IsNullOrEmpty(data) || data == "NA") return TestResult.DataNotAvailable;
            // Data must contain a digit 1 to 3, a letter and optional digits, then a space, a sign
            // with digits, a space, and < or > with digits. Any other layout counts as not
            // available.
            var dm = Regex.Match(data, @"([1-3]{1})([USDPN]{1})([0-9]*) ([\+\-]{1})([0-9]*) ([<>]{1})([0-9]*)");
            if (!dm.Success) return TestResult.DataNotAvailable;

            if (m.Groups[1].Value.Length > 0)
            {
                if (m.Groups[1].Value.IndexOf(dm.Groups[1].Value) < 0) return TestResult.Fail;
            }

            if (m.Groups[2].Value.Length > 0)
            {
                if (m.Groups[2].Value.IndexOf(dm.Groups[2].Value) < 0) return TestResult.Fail;
            }

            if (m.Groups[3].Value.Length > 0)
            {
                if (m.Groups[3].Value != dm.Groups[4].Value) return TestResult.Fail;
            }

            if (m.Groups[7].Value.Length > 0)
            {
                if (m.Groups[7].Value != dm.Groups[6].Value) return TestResult.Fail;

            }

            // A filter number needs digits after the data sign, and an empty value there is a
            // Fail. Trace: filter "2U+1-5<7" with data "2U15 +3 <7" passes every check, since 3
            // lies within 1..5 and 7 equals 7.
            if (m.Groups[4].Value.Length > 0)
            {
                if (dm.Groups[5].Value.Length == 0) return TestResult.Fail;

                var opF = int.Parse(dm.Groups[5].Value);

                if (m.Groups[6].Value.Length > 0)
                {
                    if (!(int.Parse(m.Groups[4].Value) <= opF && opF <= int.Parse(m.Groups[6].Value)))
                        return TestResult.Fail;
                }
                else
                {
                    if (int.Parse(m.Groups[4].Value) != opF)
                        return TestResult.Fail;
                }
            }

            if (m.Groups[8].Value.Length > 0)
            {
                // The same rule applies to the value after the comparison mark, data group 7.
                if (dm.Groups[7].Value.Length == 0) return TestResult.Fail;

                var optP = int.Parse(dm.Groups[7].Value);

                if (m.Groups[10].Value.Length > 0)
                {
                    if (!(int.Parse(m.Groups[8].Value) <= optP && optP <= int.Parse(m.Groups[10].Value)))
                        return TestResult.Fail;
                }
                else
                {
                    if (int.Parse(m.Groups[8].Value) != optP)
                        return TestResult.Fail;
                }
            }

            return TestResult.Pass;
        }

        public static TestResult BUD(string filter, string data)
        {
            // The sign is mandatory here, so an empty filter finds no match and is a syntax error.
            var m = Regex.Match(filter.ToUpper(), @"([\+\-]{1})([0-9]*)([\-]{0,1})([0-9]*)");
            if (!m.Success || m.Value.Length != filter.Length ||
                (m.Groups[3].Value.Length > 0 && m.Groups[2].Value.Length * m.Groups[4].Value.Length == 0)) return TestResult.FilterSyntaxError;

            if (string.IsNullOrEmpty(data) || data == "NA") return TestResult.DataNotAvailable;

            if(data.Substring(0,1) != m.Groups[1].Value) return TestResult.Fail;

            if (m.Groups[2].Value.Length > 0)
            {
                int days;
                // The count is the token after the first space. A missing space or a non-integer
                // token is reported as not available rather than Fail. For "+3-10", data "+ 5"
                // passes, and "- 5" already fails at the sign check.
                if (data.IndexOf(' ') < 0 || !int.TryParse(data.Split(' ')[1], out days)) return TestResult.DataNotAvailable;

                
                if (m.Groups[4].Value.Length > 0)
                {
                    if (!(int.Parse(m.Groups[2].Value) <= days && days <= int.Parse(m.Groups[4].Value)))
                        return TestResult.Fail;
                }
                else
                {
                    if (int.Parse(m.Groups[2].Value) != days)
                        return TestResult.Fail;
                }
            }

            return TestResult.Pass;
        }

        public static TestResult SRL(string filter, string data)
        {
            // The left side names one of four values, and the right side is another name or a
            // number. "SMTB".IndexOf returns -1 for any numeric text, so only numeric right sides
            // reach float.TryParse.
            var m = Regex.Match(filter.ToUpper(), @"(S|M|T|B)(<|>)(S|M|T|B|[0-9\.\+\-]+)");
            float tprice = 0f;
            if (!m.Success || m.Value.Length != filter.Length || ("SMTB".IndexOf(m.Groups[3].Value) < 0 && !float.TryParse(m.Groups[3].Value, out tprice)))
                return TestResult.FilterSyntaxError;


            if (string.IsNullOrEmpty(data) || data == "NA") return TestResult.DataNotAvailable;

            // Expected layout is "S<v> T<v> M<v> B<v>". Numbers are parsed with the current
            // culture's format, and a missing label or unparsable number makes the data not
            // available.
            var d = Regex.Match(data, @"S([0-9\+\-\.]+) T([0-9\+\-\.]+) M([0-9\+\-\.]+) B([0-9\+\-\.]+)");

            float simple, ssmooth, msma, msmooth;
            if (!d.Success || !float.TryParse(d.Groups[1].Value, out simple) || !float.TryParse(d.Groups[2].Value, out ssmooth) ||
                !float.TryParse(d.Groups[3].Value, out msma) || !float.TryParse(d.Groups[4].Value, out msmooth))
                return TestResult.DataNotAvailable;

            // Numbers are never keys, so ContainsKey below chooses between a value-to-value and a
            // value-to-constant comparison.
            var prices = new System.Collections.Generic.Dictionary<string, float>
            {
                { "S", simple },{ "M", msma },{ "T", ssmooth },{ "B", msmooth }
            };

            

            // Comparisons are strict, so equal values fail. Example: "S>M" with data "S1.2 T1.0
            // M1.1 B0.9" compares 1.2 > 1.1 and passes.
            if (m.Groups[2].Value == "<")
            {
                if (!(prices.ContainsKey(m.Groups[3].Value) ? prices[m.Groups[1].Value] < prices[m.Groups[3].Value] : prices[m.Groups[1].Value] < tprice))
                    return TestResult.Fail;
            }
            else
            {
                if (!(prices.ContainsKey(m.Groups[3].Value) ? prices[m.Groups[1].Value] > prices[m.Groups[3].Value] : prices[m.Groups[1].Value] > tprice))
                return TestResult.Fail;
            }

            return TestResult.Pass;
        }

        public static TestResult VOL(string filter, string data)
        {
            // The right side may be N, L or a number. A named right side is allowed only when the
            // left side is also N or L, so X, V and B can be compared only with a number.
            var m = Regex.Match(filter.ToUpper(), @"(N|L|X|V|B)(<|>)(N|L|[0-9\.\+\-]+)");
            float tvalue = 0f;
            if (!m.Success || m.Value.Length != filter.Length)
                return TestResult.FilterSyntaxError;

            if ("NL".IndexOf(m.Groups[3].Value) < 0)
            {
                // Comprobamos el valor del filtro
                if (!float.TryParse(m.Groups[3].Value, out tvalue))
                {
                    return TestResult.FilterSyntaxError;
                }
            }
            // El valor del filtro es L o N, por lo tanto el primer valor debe ser L o N
            else if ("NL".IndexOf(m.Groups[1].Value) < 0)
            {
                return TestResult.FilterSyntaxError;
            }



            if (string.IsNullOrEmpty(data) || data == "NA") return TestResult.DataNotAvailable;

            // Data is X followed by four space-separated values in the order N, L, V, B, and any
            // of the last four may be NA. NA or unparsable text becomes null in the dictionary
            // below.
            var d = Regex.Match(data, @"X([0-9\.]+) ([0-9\.\+\-]+|NA) ([0-9\.\+\-]+|NA) ([0-9\.]+|NA) ([0-9\.]+|NA)");
            if (!d.Success) return TestResult.DataNotAvailable;

            
            float dx, dn, dl, dv, db;


            var prices = new System.Collections.Generic.Dictionary<string, float?>
            {
                { "X", (float.TryParse(d.Groups[1].Value, out dx)) ? (float?)dx : null},
                { "N", (float.TryParse(d.Groups[2].Value, out dn)) ? (float?)dn : null},
                { "L", (float.TryParse(d.Groups[3].Value, out dl)) ? (float?)dl : null},
                { "V", (float.TryParse(d.Groups[4].Value, out dv)) ? (float?)dv : null},
                { "B", (float.TryParse(d.Groups[5].Value, out db)) ? (float?)db : null}
            };

            // A null left operand is reported as not available rather than Fail; for "V>1000" and
            // data "X5 1.2 0.8 NA 300", V is null, so the result is DataNotAvailable.
            if (prices[m.Groups[1].Value] == null) return TestResult.DataNotAvailable;



            // Comparar dos parámetros de confirmación
            if (prices.ContainsKey(m.Groups[3].Value))
            {
                if (prices[m.Groups[3].Value] == null) return TestResult.DataNotAvailable;

                // Both operands are non-null at this point, so the nullable comparison gives a
                // real result, and equal values fail either way.
                if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > prices[m.Groups[3].Value]) : !(prices[m.Groups[1].Value] < prices[m.Groups[3].Value]))
                {
                    return TestResult.Fail;
                }

                return TestResult.Pass;
            }

            // Comparar con un valor dado
            if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > tvalue) : !(prices[m.Groups[1].Value] < tvalue))
            {
                return TestResult.Fail;
            }

            return TestResult.Pass;
        }

        public static TestResult MFI(string filter, string data)
        {
            // Only N and L exist here, so any pair of names is valid. Data is two space-separated
            // values, N then L, each possibly NA.
            var m = Regex.Match(filter.ToUpper(), @"(N|L)(<|>)(N|L|[0-9\.\+\-]+)");
            float tvalue = 0f;
            if (!m.Success || m.Value.Length != filter.Length)
                return TestResult.FilterSyntaxError;

            if ("NL".IndexOf(m.Groups[3].Value) < 0 && !float.TryParse(m.Groups[3].Value, out tvalue))
                return TestResult.FilterSyntaxError;

            // Only null is tested; an empty string fails the data pattern below and also yields
            // DataNotAvailable.
            if (data == null || data == "NA") return TestResult.DataNotAvailable;

            var d = Regex.Match(data, @"([0-9\.\+\-]+|NA) ([0-9\.\+\-]+|NA)");
            if (!d.Success) return TestResult.DataNotAvailable;

            float dn, dl;

            var prices = new System.Collections.Generic.Dictionary<string, float?>
            {
                { "N", (float.TryParse(d.Groups[1].Value, out dn)) ? (float?)dn : null},
                { "L", (float.TryParse(d.Groups[2].Value, out dl)) ? (float?)dl : null},
            };

            if (prices[m.Groups[1].Value] == null) return TestResult.DataNotAvailable;

            // Comparar dos parámetros de confirmación
            if (prices.ContainsKey(m.Groups[3].Value))
            {
                if (prices[m.Groups[3].Value] == null) return TestResult.DataNotAvailable;

                if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > prices[m.Groups[3].Value]) : !(prices[m.Groups[1].Value] < prices[m.Groups[3].Value]))
                {
                    return TestResult.Fail;
                }

                return TestResult.Pass;
            }

            // Comparar con un valor dado
            if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > tvalue) : !(prices[m.Groups[1].Value] < tvalue))
            {
                return TestResult.Fail;
            }

            return TestResult.Pass;
        }

        public static TestResult PRI(string filter, string data)
        {
            // Adds P, which may only be compared with a number, as the next checks enforce. Data
            // holds three values in the order P, N, L.
            var m = Regex.Match(filter.ToUpper(), @"(N|L|P)(<|>)(N|L|[0-9\.\+\-]+)");
            float tvalue = 0f;
            if (!m.Success || m.Value.Length != filter.Length)
                return TestResult.FilterSyntaxError;

            if ("NL".IndexOf(m.Groups[3].Value) < 0 && !float.TryParse(m.Groups[3].Value, out tvalue))
                return TestResult.FilterSyntaxError;

            if ("NL".IndexOf(m.Groups[3].Value) > -1 && m.Groups[1].Value == "P")
                return TestResult.FilterSyntaxError;

            if (data == null || data == "NA") return TestResult.DataNotAvailable;

            var d = Regex.Match(data, @"([0-9\.\+\-]+|NA) ([0-9\.\+\-]+|NA) ([0-9\.\+\-]+|NA)");
            if (!d.Success) return TestResult.DataNotAvailable;

            float dp, dn, dl;

            var prices = new System.Collections.Generic.Dictionary<string, float?>
            {
                { "P", (float.TryParse(d.Groups[1].Value, out dp)) ? (float?)dp : null},
                { "N", (float.TryParse(d.Groups[2].Value, out dn)) ? (float?)dn : null},
                { "L", (float.TryParse(d.Groups[3].Value, out dl)) ? (float?)dl : null},
            };

            if (prices[m.Groups[1].Value] == null) return TestResult.DataNotAvailable;

            // Comparar dos parámetros de confirmación
            if (prices.ContainsKey(m.Groups[3].Value))
            {
                if (prices[m.Groups[3].Value] == null) return TestResult.DataNotAvailable;

                if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > prices[m.Groups[3].Value]) : !(prices[m.Groups[1].Value] < prices[m.Groups[3].Value]))
                {
                    return TestResult.Fail;
                }

                return TestResult.Pass;
            }

            // Comparar con un valor dado
            if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > tvalue) : !(prices[m.Groups[1].Value] < tvalue))
            {
                return TestResult.Fail;
            }

            return TestResult.Pass;
        }

        public static TestResult RSI(string filter, string data)
        {
            // Longer names come before the bare V so that a right side such as "V13" is captured
            // whole. With V first, the match would stop after one character and fail the length
            // check. A numeric right side is digits only.
            var m = Regex.Match(filter.ToUpper(), @"(V3|V8|V13|V21|V55|V)(<|>)(V3|V8|V13|V21|V55|V|[0-9]+)");
            float tvalue = 0f;
            if (!m.Success || m.Value.Length != filter.Length)
                return TestResult.FilterSyntaxError;

            // Any right side not starting with V is a number and is parsed into tvalue.
            if (m.Groups[3].Value[0] != 'V' && !float.TryParse(m.Groups[3].Value, out tvalue))
                return TestResult.FilterSyntaxError;

            if (data == null || data == "NA") return TestResult.DataNotAvailable;

            // Data is six space-separated integers or NA, mapped in order to V, V3, V8, V13, V21
            // and V55.
            var d = Regex.Match(data, @"([0-9]+|NA) ([0-9]+|NA) ([0-9]+|NA) ([0-9]+|NA) ([0-9]+|NA) ([0-9]+|NA)");
            if (!d.Success) return TestResult.DataNotAvailable;

            float dp, d3, d8, d13, d21, d55;

            var prices = new System.Collections.Generic.Dictionary<string, float?>
            {
                { "V", (float.TryParse(d.Groups[1].Value, out dp)) ? (float?)dp : null},
                { "V3", (float.TryParse(d.Groups[2].Value, out d3)) ? (float?)d3 : null},
                { "V8", (float.TryParse(d.Groups[3].Value, out d8)) ? (float?)d8 : null},
                { "V13", (float.TryParse(d.Groups[4].Value, out d13)) ? (float?)d13 : null},
                { "V21", (float.TryParse(d.Groups[5].Value, out d21)) ? (float?)d21 : null},
                { "V55", (float.TryParse(d.Groups[6].Value, out d55)) ? (float?)d55 : null},
            };

            // For "V>V21" with data "55 40 60 50 45 NA", V is 55 and V21 is 45, so the test
            // passes; "V<V55" gives DataNotAvailable because V55 is NA.
            if (prices[m.Groups[1].Value] == null) return TestResult.DataNotAvailable;

            // Comparar dos parámetros de confirmación
            if (prices.ContainsKey(m.Groups[3].Value))
            {
                if (prices[m.Groups[3].Value] == null) return TestResult.DataNotAvailable;

                if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > prices[m.Groups[3].Value]) : !(prices[m.Groups[1].Value] < prices[m.Groups[3].Value]))
                {
                    return TestResult.Fail;
                }

                return TestResult.Pass;
            }

            // Comparar con un valor dado
            if ((m.Groups[2].Value == ">") ? !(prices[m.Groups[1].Value] > tvalue) : !(prices[m.Groups[1].Value] < tvalue))
            {
                return TestResult.Fail;
            }

            return TestResult.Pass;
        }
    }
}
