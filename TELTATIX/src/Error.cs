/*
 * Records a parse failure: its kind, plus the start index and length of the offending token in the
 * input.
 */
namespace TELTATIX
{
    public class Error
    {
        public ErrorType Type { get; set; }
        public int Index { get; set; }
        public int Length { get; set; }
        internal Error(ErrorType type, int index, int length)
        {
            Type = type;
            Index = index;
            Length = length;
        }
    }
}
