/*
 * Pairs an expression with a data type and keeps one test result per market. Each reader takes the
 * market's result under the dictionary lock, then reads it under the result's own lock. An
 * untested market reads as not satisfied, a score of 0, or a map with 0 for every interval. Scores
 * are stored as Point and returned as float percentages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTATIX;

namespace IBot.Data
{
    /// <summary>
    /// Satisfied stays null until a test has decided it.
    /// </summary>
    internal class FilterTestResult
    {
        public bool? Satisfied { get; set; }
        public Dictionary<Monitorable, Point> Points { get; set; }
    }

    public class Filter
    {
        /// <summary>
        /// Market is a struct without its own equality, so keys match when Coin, Base and Exchange
        /// are all equal.
        /// </summary>
        internal Dictionary<Market, FilterTestResult> TestResults { get; set; } = new Dictionary<Market, FilterTestResult>();

        public Expression Expression { get; private set; }
        public DataType DataType { get; private set; }

        internal Filter(Expression expression, DataType dataType)
        {
            Expression = expression;
            DataType = dataType;
        }

        /// <summary>
        /// False both for a failed test and for a market not yet tested; use IsTested to tell them
        /// apart.
        /// </summary>
        public bool IsSatisfied(Market market)
        {
            FilterTestResult result;
            lock (TestResults)
                result = TestResults.ContainsKey(market) ? TestResults[market] : null;
            if (result == null)
                return false;
            lock (result)
                return result.Satisfied == true;
        }

        /* Is satisfaction state determined ? */
        public bool IsTested(Market market)
        {
            FilterTestResult result;
            lock (TestResults)
                result = TestResults.ContainsKey(market) ? TestResults[market] : null;
            if (result == null)
                return false;
            lock (result)
                return result.Satisfied != null;
        }

        /// <summary>
        /// Converts through Point's implicit cast, so 3 of 4 gives 75, and an absent interval gives
        /// 0.
        /// </summary>
        public float GetPoint(Market market, Monitorable interval)
        {
            FilterTestResult result;
            lock (TestResults)
                result = TestResults.ContainsKey(market) ? TestResults[market] : null;
            if (result == null)
                return 0;
            lock (result)
                return result.Points?.ContainsKey(interval) == true ? (float)result.Points[interval] : 0;
        }

        /// <summary>
        /// Returns a new float copy of the points; only when there is no result or no point map
        /// does every Monitorable value get 0.
        /// </summary>
        public Dictionary<Monitorable, float> GetPoints(Market market)
        {
            FilterTestResult result;
            lock (TestResults)
                result = TestResults.ContainsKey(market) ? TestResults[market] : null;
            Dictionary<Monitorable, float> output = null;
            if (result != null)
                lock (result)
                    output = result.Points?.ToDictionary(i => i.Key, i => (float)i.Value);

            if (output == null)
            {
                output = new Dictionary<Monitorable, float>();
                foreach (Monitorable interval in Enum.GetValues(typeof(Monitorable)))
                {
                    output[interval] = 0.0f;
                }
            }

            return output;
        }

        /// <summary>
        /// Gives text such as "expr^H1", the expression followed by the data type.
        /// </summary>
        public override string ToString()
        {
            return Expression + "^" + DataType;
        }
    }
}
