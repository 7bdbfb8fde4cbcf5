/*
 * Filter expressions are held as a binary operator tree of Node objects. Insert adds tokens one at
 * a time to a tree that starts at a Root node (built from a null value), climbing Parent links so
 * that tighter-binding operators sit lower. TestSyntax walks the tree, carrying down whether it is
 * inside an indicator filter or a time-frame expression, and asks the testers registered in Global
 * to check filter text. Test evaluates the same tree against a Data table with three-valued logic,
 * where null means the result could not be determined. ToString prints the tree back, with
 * brackets only where precedence needs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TELTATIX
{
	/// <summary>
	/// Delegate of data tester
	/// </summary>
	/// <param name="filter">Filter expression</param>
	/// <param name="data">Data table</param>
	/// <param name="testTimeUtc">Utc time for testing</param>
	/// <returns>Test result</returns>
	public delegate TestResult DataTester(string filter, Data data, DateTime testTimeUtc);
	/// <summary>
	/// Delegate of market snapshot tester
	/// </summary>
	/// <param name="filter">Filter expression</param>
	/// <param name="data">Market snapshot</param>
	/// <returns>Test result</returns>
	public delegate TestResult FrameTester(string filter, string data);

	internal enum NodePrecedence
	{
		Root = 0,	// <root>
		Group,		// '(', ')'
		Or,			// '|'
		And,		// '&'
		Not,		// '!'
		When,		// '@'
		Where,		// ':'
		Value,		// "*"
	}

	/// <summary>
	/// Operator tree node class
	/// </summary>
	internal class Node
	{
		/// <summary>
		/// Operator or filter expression
		/// </summary>
		public string Value { get; private set; }
		/// <summary>
		/// Operator Precedence
		/// </summary>
		public NodePrecedence Precedence { get; private set; } = NodePrecedence.Root;
		/// <summary>
		/// Parent node
		/// </summary>
		public Node Parent { get; private set; }
		/// <summary>
		/// Left node
		/// </summary>
		public Node Left { get; private set; }
		/// <summary>
		/// Right node
		/// </summary>
		public Node Right { get; private set; }

		/// <summary>
		/// Test filter syntax
		/// </summary>
		/// <returns></returns>
		public Error TestSyntax()
		{
			// Starts with no context; the flags are only set on the way down through ':' and '@'.
			return _TestSyntax(false, false, false, null, false);
		}

		/// <summary>
		/// Test filter syntax
		/// </summary>
		/// <param name="isFilterExp"></param>
		/// <param name="isFrameExp"></param>
		/// <param name="isFrameBased"></param>
		/// <param name="idx"></param>
		/// <param name="hasTimeFrame"></param>
		/// <returns></returns>
		private Error _TestSyntax(bool isFilterExp, bool isFrameExp, bool isFrameBased, string idx, bool hasTimeFrame)
		{
			// A Group node stays in the tree only while its '(' has no matching ')', because
			// Insert splices it out on ')'.
			if (Precedence == NodePrecedence.Group)
				return new Error(ErrorType.MissingCloseBracket, Index, Value.Length);


			if (Precedence == NodePrecedence.Value)
			{
				// Insert makes a value that follows another value with no operator between take it
				// as Left, so any child here means two adjacent operands.
				if (Left != null || Right != null)
                    return new Error(ErrorType.MissingOperator, Index, Value.Length);

                // Filter text right of ':' is checked by calling the indicator's tester with null
                // data; frame-based indicators also need an enclosing '@'.
                if (isFilterExp)
                {
                    if (idx == null)
                        return new Error(ErrorType.MissingIndicator, Index, Value.Length);

                    if (isFrameBased)
                    {
                        if (!hasTimeFrame)
                            return new Error(ErrorType.MissingTimeFrame, Index, Value.Length);

                        if (Global.FrameTesters[idx](Value, null) == TestResult.FilterSyntaxError)
                            return new Error(ErrorType.SyntaxError, Index, Value.Length);
                    }
					else if (Global.DataTesters[idx](Value, null, DateTime.UtcNow) == TestResult.FilterSyntaxError)
						return new Error(ErrorType.SyntaxError, Index, Value.Length);
				}

				if (isFrameExp)
				{
					// Frame expression: a start frame, an optional '-' and end frame, then any
					// number of '.X' frames to exclude, e.g. H1-D1.H4.
					var regex = Regex.Match(Value, @"([MNDWH0-9]+)([\-]{0,1})([MNDWH0-9]*)((\.[MNDWH0-9]+)*)");

					// The match must cover the whole value, and a dash needs frames on both sides:
					// the product of the two group lengths is zero when either is empty.
					if (!regex.Success || regex.Value.Length != Value.Length || (regex.Groups[2].Value.Length > 0 && regex.Groups[1].Value.Length * regex.Groups[3].Value.Length == 0))
						return new Error(ErrorType.SyntaxError, Index, Value.Length);

					if (!Global.Frames.ContainsKey(regex.Groups[1].Value))
						return new Error(ErrorType.NotSupportedTimeFrame, Index, regex.Groups[1].Value.Length);

					// The error points at the excluded frame inside the value: for H1-D1.H4 and f
					// = H4, "H1-D1.H4." has ".H4." at 5, so the offset is 6.
					if (regex.Groups[4].Value.Length > 0)
						foreach (var f in regex.Groups[4].Value.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries))
							if (!Global.Frames.ContainsKey(f))
								return new Error(ErrorType.NotSupportedTimeFrame, Index + (Value + ".").IndexOf("." + f + ".") + 1, f.Length);

					// The end frame starts one character after the start frame, past the dash.
					if (regex.Groups[3].Value.Length > 0 && !Global.Frames.ContainsKey(regex.Groups[3].Value))
						return new Error(ErrorType.NotSupportedTimeFrame, Index + regex.Groups[1].Value.Length + 1, regex.Groups[3].Value.Length);
				}

				// A bare value outside any ':' or '@' has no meaning.
				if (!isFilterExp && !isFrameExp)
					return new Error(ErrorType.SyntaxError, Index, Value.Length);

				return null;
			}

			// ':' needs a single value naming the indicator on its left and a filter on its right;
			// it may not appear inside another filter or in a frame expression.
			if (Precedence == NodePrecedence.Where)
			{
				if (idx != null)
					return new Error(ErrorType.NestedIndicator, Index, Value.Length);

				if (isFrameExp)
					return new Error(ErrorType.SyntaxError, Index, Value.Length);

				if (Left == null)
					return new Error(ErrorType.MissingIndicator, Index, Value.Length);

				if (Left.Precedence != NodePrecedence.Value)
					return new Error(ErrorType.InvalidIndicator, Index, Value.Length);

				if (Right == null)
					return new Error(ErrorType.MissingRightOperand, Index, Value.Length);

				// FrameTesters is checked first, so a name registered in both is treated as
				// frame-based.
				isFrameBased = Global.FrameTesters.ContainsKey(Left.Value);
				if (!isFrameBased && !Global.DataTesters.ContainsKey(Left.Value))
                    return new Error(ErrorType.NotSupportedIndicator, Left.Index, Left.Value.Length);

				return Right._TestSyntax(true, false, isFrameBased, Left.Value, hasTimeFrame);
			}

			if (Precedence == NodePrecedence.When)
			{
				// '@' may not nest, neither inside a frame expression nor inside the left side of
				// another '@'.
				if (isFrameExp | hasTimeFrame)
					return new Error(ErrorType.NestedTimeFrame, Index, Value.Length);

				if (Left == null)
					return new Error(ErrorType.MissingLeftOperand, Index, Value.Length);

                if (Right == null)
                    return new Error(ErrorType.MissingTimeFrame, Index, Value.Length);

				// The left side is checked as a filter with hasTimeFrame set, which is what makes
				// frame-based indicators valid under it; the frame expression is checked only if
				// the left side has no error.
				Error err = Left._TestSyntax(true, false, isFrameBased, idx, true);
				if (err == null)
					err = Right._TestSyntax(false, true, false, null, false);

				return err;
			}

			// Both are unary; Insert gives a '!' a Left only when an operand precedes it with no
			// operator between, and the reported span runs from that operand up to the '!'.
			if (Precedence == NodePrecedence.Not || Precedence == NodePrecedence.Root)
			{
				if (Left != null)
                    return new Error(ErrorType.SyntaxError, Left.Index, Index - Left.Index);
                
                if (Right == null)
                    return new Error((Precedence == NodePrecedence.Not ? ErrorType.MissingRightOperand : ErrorType.EmptyExpression), Index, 0);
                
				return Right._TestSyntax(isFilterExp, isFrameExp, isFrameBased, idx, hasTimeFrame);
			}

			// And and Or are binary; the left side is checked first and the first error found is
			// returned.
			Error e = null;
			e = Left == null ? new Error(ErrorType.MissingLeftOperand, Index, Value.Length) : Left._TestSyntax(isFilterExp, isFrameExp, isFrameBased, idx, hasTimeFrame);

            if (e != null)
                return e;

			return Right == null ? new Error(ErrorType.MissingRightOperand, Index, Value.Length) : Right._TestSyntax(isFilterExp, isFrameExp, isFrameBased, idx, hasTimeFrame);
		}

		/// <summary>
		/// Test node
		/// </summary>
		/// <param name="data">Data table</param>
		/// <param name="testTimeUtc">Time for testing</param>
		/// <returns>Test result</returns>
		public bool? Test(Data data, DateTime testTimeUtc)
		{
			// Evaluation starts with no indicator, frame or pending filter; ':' and '@' supply
			// them on the way down.
			return _Test(data, testTimeUtc, null, null, null);
		}

		/// <summary>
		/// Test data if contains the indicator
		/// </summary>
		/// <param name="indicatorName">Indicator name</param>
		/// <returns>Result</returns>
        public bool Contains(string indicatorName)
        {
			// Only the indicator name left of ':' is compared; the filter text on its right is not
			// searched.
			if (Precedence == NodePrecedence.Where)
				return Left?.Value == indicatorName;

			return (Left?.Contains(indicatorName) ?? false) || (Right?.Contains(indicatorName) ?? false);
        }

		/// <summary>
		/// Test node
		/// </summary>
		/// <param name="data">Data table</param>
		/// <param name="testTimeUtc">Time for testing</param>
		/// <param name="idx">Indicator name</param>
		/// <param name="frame">Frame</param>
		/// <param name="exp">Filter for time frame</param>
		/// <returns>Test result</returns>
		private bool? _Test(Data data, DateTime testTimeUtc, string idx, string frame, Node exp)
		{
			// Returns true or false, or null when the result is unknown, such as missing data, an
			// unsupported frame or a tester result other than Pass or Fail.
			switch (Precedence)
			{
				case NodePrecedence.Root:
					return Right._Test(data, testTimeUtc, idx, frame, exp);

				case NodePrecedence.And:
					{
						// Both sides are always evaluated; null from either makes the conjunction
						// unknown.
						bool? l = Left._Test(data, testTimeUtc, idx, frame, exp);
						bool? r = Right._Test(data, testTimeUtc, idx, frame, exp);

						return (l == null || r == null ? (bool?)null : (l == true && r == true));
					}
				case NodePrecedence.Or:
					{
						// Unknown only when both sides are unknown; otherwise a null side counts
						// as not true, so null | false gives false.
						bool? l = Left._Test(data, testTimeUtc, idx, frame, exp);
						bool? r = Right._Test(data, testTimeUtc, idx, frame, exp);

						return (l == null && r == null ? (bool?)null : (l == true || r == true));
					}
				case NodePrecedence.Not:
					{
						bool? r = Right._Test(data, testTimeUtc, idx, frame, exp);

						return (r == null ? (bool?)null : !r);
					}
				case NodePrecedence.When:
					// The frame expression on the right drives evaluation, and the filter on the
					// left is handed down as exp to run once per selected frame.
					return Right._Test(data, testTimeUtc, idx, frame, Left);

				case NodePrecedence.Where:
					return Right._Test(data, testTimeUtc, Left.Value, frame, exp);

				default:
					// A value reached with a pending filter is a frame expression rather than
					// filter text.
					if (exp != null)
					{
						var regex = Regex.Match(Value, @"([MNDWH0-9]+)([\-]{0,1})([MNDWH0-9]*)((\.[MNDWH0-9]+)*)");

						if (!regex.Success)
							return null;

						// Without a dash the filter is evaluated once, for the frame named by the
						// first group.
						if (regex.Groups[2].Length == 0)
							return exp._Test(data, testTimeUtc, idx, regex.Groups[1].Value, null);

						if (!Global.Frames.ContainsKey(regex.Groups[1].Value) || !Global.Frames.ContainsKey(regex.Groups[3].Value))
							return null;

						// Global.Frames gives each frame a number, and the range selects every
						// frame whose number lies between those of the two ends, inclusive.
						int f = Global.Frames[regex.Groups[1].Value];
						int t = Global.Frames[regex.Groups[3].Value];

						bool? b = null;
						// Substring(1) drops the leading dot before splitting, so ".H4.D1" gives
						// H4 and D1; these are compared with whole data keys.
						var skip = new HashSet<string>(regex.Groups[4].Value.Length > 0 ? regex.Groups[4].Value.Substring(1).Split(new char[] { '.' }) : new string[] { });

						foreach(var kvp in data)
						{
							if(!skip.Contains(kvp.Key))
							{
								// The frame code is the first run of frame characters in the key;
								// keys whose code is not in Global.Frames are ignored.
								regex = Regex.Match(kvp.Key, @"([MNDWH0-9]+)");

								if (regex.Success && Global.Frames.ContainsKey(regex.Groups[1].Value))
								{
									int v = Global.Frames[regex.Groups[1].Value];
									
									if (v >= f && v <= t)
									{
										var test = exp._Test(data, testTimeUtc, idx, kvp.Key, null);

										// One unknown frame makes the whole range unknown.
										if (test == null)
											return null;

										// Once b is false it stays false, otherwise it takes the
										// latest result, so the range passes only if every
										// selected frame passes: true, false, true gives false. If
										// no frame is selected, b stays null.
										b = (b == null ? test : (b == false && (test == true || b == null) ? b : test));
									}
								}
							}
						}

						return b;
					}
					else
					{
						// A frame-based indicator reads its snapshot from data[frame][idx], so it
						// needs a frame chosen by an enclosing '@' and that entry present; a data
						// indicator gets the whole table and the test time. Pass maps to true,
						// Fail to false, anything else to null.
						return (idx != null && ((Global.FrameTesters.ContainsKey(idx) && frame != null && data.ContainsKey(frame) && data[frame].ContainsKey(idx)) || Global.DataTesters.ContainsKey(idx))
							? ((Global.FrameTesters.ContainsKey(idx) ? Global.FrameTesters[idx](Value, data[frame][idx]) : Global.DataTesters[idx](Value, data, testTimeUtc))) switch
							{
								TestResult.Pass => (bool?)true,
								TestResult.Fail => false,
								_ => null,
							}
							: null);
					}
			}
		}

		/// <summary>
		/// Index for error indication
		/// </summary>
		public int Index { get; private set; } = -1;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value">Operator or filter expression</param>
		/// <param name="index">Index for error indication</param>
		public Node(string value, int index)
        {
            // Both brackets map to Group and Insert tells them apart by Value; a null value makes
            // the Root node, and any other text is an operand.
            Precedence = value switch
            {
                ":"	=> NodePrecedence.Where,
                "@"	=> NodePrecedence.When,
                "!"	=> NodePrecedence.Not,
                "&" => NodePrecedence.And,
                "|" => NodePrecedence.Or,
                "(" => NodePrecedence.Group,
                ")" => NodePrecedence.Group,
                null => NodePrecedence.Root,
                _ => NodePrecedence.Value,
            };

            Value = value;
			Index = index;
		}

		/// <summary>
		/// Convert to string
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
        public override string ToString()
		{
			// A left child is bracketed only when it binds looser than this node, a right child
			// unless it binds strictly tighter, so a right-nested chain such as a&(b&c) keeps its
			// brackets while (a&b)&c prints as a&b&c.
			return (Precedence == NodePrecedence.Value ? Value : 
				(Left == null ? "" : (Left.Precedence >= Precedence ? Left.ToString() : "(" + Left.ToString() + ")")) +
				(Value == null ? "" : Value) +
				(Right == null ? "" : (Right.Precedence > Precedence ? Right.ToString() : "(" + Right.ToString() + ")")));
		}

		/// <summary>
		/// Insert a node under current node according to the operator precedence
		/// </summary>
		/// <param name="current">Current node</param>
		/// <param name="item">Inserted item</param>
		/// <returns>Last node</returns>
		public static Node Insert(Node current, Node item)
		{
			// Climbing while precedence is greater or equal makes binary operators
			// left-associative; '(' attaches without climbing, and ')' and '!' skip the first loop
			// so that '!!a' nests.
			bool lb = item.Value == "(";
			bool rb = item.Value == ")" || item.Value == "!";

			if(!lb && !rb)
				while (current.Precedence >= item.Precedence)
					current = current.Parent;

			// For ')' this stops at the nearest open Group or at Root.
			while (!lb && current.Precedence > item.Precedence)
				current = current.Parent;

			// Stopping at Root means there was no open bracket, so null is returned; otherwise the
			// Group node is spliced out, its parent takes the bracket's content as right child,
			// and insertion continues from that parent.
			if (item.Value == ")")
			{
				if (current.Precedence != NodePrecedence.Group)
					return null;

				Node root = current.Parent;
				root.Right = current.Right;
				if (current.Right != null)
					current.Right.Parent = root;

				current = root;
			}
			else
			{
				// Other tokens become the right child of the node reached, taking its previous
				// right subtree as their left operand; the new node is returned as the next
				// insertion point.
				item.Right = null;
				item.Left = current.Right;
				if (current.Right != null)
					current.Right.Parent = item;

				current.Right = item;
				item.Parent = current;

				current = item;
			}

			return current;
		}
	}
}
