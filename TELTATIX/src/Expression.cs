/*
 * Parses a filter expression into a tree of Node objects and tests Data against it. Parse
 * upper-cases and tokenizes the input, feeds each token to Node.Insert under a sentinel root, then
 * runs root.TestSyntax. Only a clean parse sets _Root, so a failed Expression carries an Error and
 * its tests match nothing.
 */
using System;
using System.Collections.Generic;

namespace TELTATIX
{
    public class Expression
    {
        private Node _Root { get; set; }
        private Expression() { }
        public Error Error { get; private set; }
        public bool IsError => Error != null;
        public bool Test(Data data)
        {
            return Test(data, DateTime.UtcNow);
        }
        public bool Test(Data data, DateTime testTimeUtc)
        {
            var test = _Root;
            if (test == null)
            {
                return false;
            }
            // Only an explicit true counts as a match.
            return test.Test(data, testTimeUtc) == true;
        }
        public bool Contains(string indicatorName)
        {
            return _Root?.Contains(indicatorName.ToUpper()) ?? false;
        }
        /// <summary>
        /// Null items are skipped, and each item is tested against its own DateTime.UtcNow reading.
        /// </summary>
        public List<Data> Test(IEnumerable<Data> data)
        {
            var result = new List<Data>();
            foreach (var item in data)
            {
                if (item != null && Test(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }
        /// <summary>
        /// Add is used, so two matching items that produce the same key throw ArgumentException.
        /// </summary>
        public Dictionary<string, Data> Test(IEnumerable<Data> data, Func<Data, string> keyGenerator)
        {
            var result = new Dictionary<string, Data>();
            foreach (var item in data)
            {
                if (item != null && Test(item))
                {
                    result.Add(keyGenerator(item), item);
                }
            }
            return result;
        }
        public static Expression Parse(string input)
        {
            var normalizedInput = input.ToUpper();
            // Characters outside these patterns, such as spaces, are skipped without error.
            var tokens = System.Text.RegularExpressions.Regex.Matches(normalizedInput, @"(!|&|\||\(|\)|@|:|([A-Z0-9\.\+\-><\*]+))");
            var root = new Node(null, 0);
            var cursor = root;
            Node node;
            var expression = new Expression();
            var charIterator = 0;
            int index;
            foreach (System.Text.RegularExpressions.Match token in tokens)
            {
                // Searching from the end of the previous token gives each repeated token its own
                // position for error reports.
                index = normalizedInput.IndexOf(token.Value, charIterator);
                charIterator = index + token.Value.Length;
                node = new Node(token.Value, index);
                // Two value tokens in a row, as in "A B", are reported at the second token.
                if (cursor.Precedence == NodePrecedence.Value && node.Precedence == NodePrecedence.Value)
                {
                    expression.Error = new Error(ErrorType.MissingOperator, index, token.Value.Length);
                    return expression;
                }
                cursor = Node.Insert(cursor, node);
                if (cursor == null)
                {
                    expression.Error = new Error(ErrorType.MissingOpenBracket, index, token.Value.Length);
                    return expression;
                }
            }
            // The sentinel root keeps the real tree on its Right side, so Right becomes the root
            // only when TestSyntax finds no error.
            expression.Error = root.TestSyntax();
            if (expression.Error == null)
            {
                expression._Root = root.Right;
            }
            return expression;
        }
        public override string ToString()
        {
            return _Root?.ToString() ?? "";
        }
    }
}
