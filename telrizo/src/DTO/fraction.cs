/*
 * Stores a value as an unreduced decimal numerator and denominator, with arithmetic, comparisons
 * and implicit conversions to and from decimal. Each operator tries exact decimal cross-products
 * first. If decimal arithmetic throws, it redoes the math in double and returns the result over 1,
 * losing the exact ratio. Reading the value, by conversion or ToString, divides numerator by
 * denominator.
 */
using System;

namespace telrizo.DTO
{
    public struct fraction: IComparable
    {
        /// <summary>
        /// a is the numerator and b the denominator. A default instance has b zero, so IsValid is
        /// false and converting it to decimal throws DivideByZeroException.
        /// </summary>
        decimal a,b;
        public int CompareTo(object obj)
        {
            // Another fraction is ordered through the > and < operators. Any other object goes to
            // decimal.CompareTo, which returns 1 for null and throws ArgumentException for a
            // non-decimal.
            if (obj is fraction)
                if (this > (fraction)obj)
                    return 1;
                else if (this < (fraction)obj)
                    return -1;
                else
                    return 0;
            return ((decimal)this).CompareTo(obj);
        }
        public bool IsValid => b != decimal.Zero;
        public fraction(decimal a, decimal b)
        {
            this.a = a;
            this.b = b;
        }
        public static fraction operator +(fraction r1, fraction r2)
        {
            try
            {
                // Results are never reduced, so denominators multiply with each operation, e.g.
                // 1/2 + 1/3 = 5/6. Long chains can overflow decimal, which the catch handles.
                return new fraction(r1.a * r2.b + r1.b * r2.a, r1.b * r2.b);
            }
            catch(Exception )
            {
                // The double sum is cast back to decimal over 1, so precision drops to that of
                // double.
                return new fraction((decimal)((double)r1.a/(double)r1.b +(double) r2.a/(double)r2.b), decimal.One);
            }
        }
        public static fraction operator -(fraction r1, fraction r2)
        {
            try
            {
                return new fraction(r1.a * r2.b - r2.a * r1.b, r1.b * r2.b);
            }
            catch (Exception )
            {
                return new fraction((decimal)((double)r1.a / (double)r1.b - (double)r2.a / (double)r2.b), decimal.One);
            }
        }
        public static fraction operator *(fraction r1, fraction r2)
        {
            try
            {
                return new fraction(r1.a * r2.a, r1.b * r2.b);
            }
            catch (Exception )
            {
                return new fraction((decimal)((double)r1.a * (double)r2.a / (double)r1.b / (double)r2.b), decimal.One);
            }
        }
        public static fraction operator /(fraction r1, fraction r2)
        {
            try
            {
                // Dividing by a fraction with a zero numerator gives a zero denominator without
                // throwing; the error appears only when the value is read.
                return new fraction(r1.a * r2.b, r1.b * r2.a);
            }
            catch (Exception )
            {
                return new fraction((decimal)((double)r1.a * (double)r2.b / (double)r1.b / (double)r2.a), decimal.One);
            }
        }
        public static bool operator ==(fraction r1, fraction r2)
        {
            try
            {
                // Cross-multiplication makes equal ratios equal without dividing, e.g. 1/2 == 2/4
                // since 1 * 4 == 2 * 2.
                return r1.a * r2.b == r2.a * r1.b;
            }
            catch (Exception)
            {
                return (double)r1.a * (double)r2.b == (double)r2.a * (double)r1.b;
            }
        }
        public static bool operator !=(fraction r1, fraction r2)
        {
            try
            {
                return r1.a * r2.b != r2.a * r1.b;
            }
            catch (Exception)
            {
                return (double)r1.a * (double)r2.b != (double)r2.a * (double)r1.b;
            }
        }
        public static bool operator >(fraction r1, fraction r2) {
            try
            {
                // Ordering divides instead. A zero denominator throws in decimal, and the double
                // retry compares infinity or NaN; any comparison with NaN is false.
                return r1.a / r1.b > r2.a / r2.b;
            }
            catch (Exception)
            {
                return (double)r1.a / (double)r1.b > (double)r2.a / (double)r2.b;
            }
        }
        public static bool operator <(fraction r1, fraction r2) {
            try
            {
                return r1.a / r1.b < r2.a / r2.b;
            }
            catch (Exception)
            {
                return (double)r1.a / (double)r1.b < (double)r2.a / (double)r2.b;
            }
        }
        public static bool operator >=(fraction r1, fraction r2) {
            try
            {
                return r1.a / r1.b >= r2.a / r2.b;
            }
            catch (Exception)
            {
                return (double)r1.a / (double)r1.b >= (double)r2.a / (double)r2.b;
            }
        }
        public static bool operator <=(fraction r1, fraction r2) {
            try
            {
                return r1.a / r1.b <= r2.a / r2.b;
            }
            catch (Exception)
            {
                return (double)r1.a / (double)r1.b <= (double)r2.a / (double)r2.b;
            }
        }
        public static implicit operator decimal(fraction ratio)
        {
            return ratio.a/ratio.b;
        }
        /// <summary>
        /// Wraps any decimal as value/1, so decimals mix freely with fractions in the operators.
        /// </summary>
        public static implicit operator fraction(decimal value)
        {
            return new fraction(value, decimal.One);
        }
        /// <summary>
        /// Prints the decimal quotient, not the numerator and denominator.
        /// </summary>
        public override string ToString()
        {
            return (a / b).ToString();
        }
        public string ToString(string format)
        {
            return (a / b).ToString(format);
        }
        public string ToString(IFormatProvider provider)
        {
            return (a / b).ToString(provider);
        }
    }
}
