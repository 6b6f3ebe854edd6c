/*
 * Grid resolutions, each carrying a Description attribute holding its readable label.
 */
using System.ComponentModel;

namespace DxPlay
{
    public enum Resolutions
    {
        [Description("8 x 8")]  EightByEight,
        [Description("24 x 24")]  TwentyFourByTwentyFour,
        [Description("32 x 16")]  ThirtyTwoBySixteen
    }
}
