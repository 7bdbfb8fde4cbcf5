/*
 * Declares an MvvmCross bool-to-string converter that adds no members of its own.
 */
using MvvmCross.Converters;

namespace telrizo.FOMO.Core
{
    public class VisibilityValueConverte : MvxValueConverter<bool, string>
    {
    }
}
