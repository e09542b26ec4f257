/*
 * Holds a fixed set of named style values, each a DesignToken built from a kebab-case name string
 * and a value string, and lists them all through AllTokens. There are twelve hue ramps of twelve
 * colour steps each, plus white and black, six font colours, eight font sizes, one font stack and
 * four transition durations, for 165 tokens in all. Every token is a static readonly field,
 * created once during type initialization. AllTokens yields those same field instances in
 * declaration order, so callers can use a field directly or walk the full sequence and get
 * identical objects either way.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Base.Resource.Tokens
{
    /// <summary>
    /// Has no instance state and no methods beyond the AllTokens getter. Every value lives in its
    /// own static readonly field, so the field references cannot be reassigned after type
    /// initialization. The order of the yield statements below matches the order of the field
    /// declarations, group by group, so a field's position in the sequence can be read straight off
    /// the declarations.
    /// </summary>
    public static class DesignTokens
    {
        /// <summary>
        /// Sequence of all 165 tokens. There are 12 hue ramps × 12 steps = 144, then white and
        /// black (146), six font colours (152), eight sizes (160), one font family (161) and four
        /// transition times (165). It is built by hand from yield statements rather than by
        /// reflection over the fields. A token added as a field appears here only if a matching
        /// yield line is also added.
        /// </summary>
        public static IEnumerable<DesignToken> AllTokens
        {
            // An iterator block, so nothing runs until a caller enumerates. Each read of the
            // property returns a new iterator over the same static fields, and nothing is cached
            // between reads. A consumer that stops early, such as First(), reads only the fields
            // it reaches, so First() returns ColorBaseRed50 and touches nothing else. Because the
            // body reads the static fields, the class is initialized before the first field is
            // read, and no null placeholders are yielded.
            get
            {
                // The hue ramps come first, in this order: red, orange, yellow, green, dark green,
                // cyan, blue, dark blue, pink, purple, brown, grey. Each ramp has the same twelve
                // steps: 50, 100, 150, 200, 300, 400, 450, 500, 600, 700, 800, 900. A ramp
                // colour's zero-based position is hue index × 12 + step index. For example, blue
                // is hue 6 and 500 is step 7, so ColorBaseBlue500 sits at 6 × 12 + 7 = 79.
                yield return ColorBaseRed50;
                yield return ColorBaseRed100;
                yield return ColorBaseRed150;
                yield return ColorBaseRed200;
                yield return ColorBaseRed300;
                yield return ColorBaseRed400;
                yield return ColorBaseRed450;
                yield return ColorBaseRed500;
                yield return ColorBaseRed600;
                yield return ColorBaseRed700;
                yield return ColorBaseRed800;
                yield return ColorBaseRed900;
                // Orange is hue index 1, so its twelve steps take positions 12 to 23, from
                // ColorBaseOrange50 at 12 to ColorBaseOrange900 at 23.
                yield return ColorBaseOrange50;
                yield return ColorBaseOrange100;
                yield return ColorBaseOrange150;
                yield return ColorBaseOrange200;
                yield return ColorBaseOrange300;
                yield return ColorBaseOrange400;
                yield return ColorBaseOrange450;
                yield return ColorBaseOrange500;
                yield return ColorBaseOrange600;
                yield return ColorBaseOrange700;
                yield return ColorBaseOrange800;
                yield return ColorBaseOrange900;
                // Yellow is hue index 2, covering positions 24 to 35. Its 900 step supplies the
                // same literal value later used by ColorFontSuggest.
                yield return ColorBaseYellow50;
                yield return ColorBaseYellow100;
                yield return ColorBaseYellow150;
                yield return ColorBaseYellow200;
                yield return ColorBaseYellow300;
                yield return ColorBaseYellow400;
                yield return ColorBaseYellow450;
                yield return ColorBaseYellow500;
                yield return ColorBaseYellow600;
                yield return ColorBaseYellow700;
                yield return ColorBaseYellow800;
                yield return ColorBaseYellow900;
                // Green is hue index 3, covering positions 36 to 47. It is a separate ramp from
                // dark green, which follows at hue index 4.
                yield return ColorBaseGreen50;
                yield return ColorBaseGreen100;
                yield return ColorBaseGreen150;
                yield return ColorBaseGreen200;
                yield return ColorBaseGreen300;
                yield return ColorBaseGreen400;
                yield return ColorBaseGreen450;
                yield return ColorBaseGreen500;
                yield return ColorBaseGreen600;
                yield return ColorBaseGreen700;
                yield return ColorBaseGreen800;
                yield return ColorBaseGreen900;
                // Dark green is hue index 4, covering positions 48 to 59. Its names carry the
                // two-word hue as "dark-green" in the name string.
                yield return ColorBaseDarkGreen50;
                yield return ColorBaseDarkGreen100;
                yield return ColorBaseDarkGreen150;
                yield return ColorBaseDarkGreen200;
                yield return ColorBaseDarkGreen300;
                yield return ColorBaseDarkGreen400;
                yield return ColorBaseDarkGreen450;
                yield return ColorBaseDarkGreen500;
                yield return ColorBaseDarkGreen600;
                yield return ColorBaseDarkGreen700;
                yield return ColorBaseDarkGreen800;
                yield return ColorBaseDarkGreen900;
                // Cyan is hue index 5, covering positions 60 to 71.
                yield return ColorBaseCyan50;
                yield return ColorBaseCyan100;
                yield return ColorBaseCyan150;
                yield return ColorBaseCyan200;
                yield return ColorBaseCyan300;
                yield return ColorBaseCyan400;
                yield return ColorBaseCyan450;
                yield return ColorBaseCyan500;
                yield return ColorBaseCyan600;
                yield return ColorBaseCyan700;
                yield return ColorBaseCyan800;
                yield return ColorBaseCyan900;
                // Blue is hue index 6, covering positions 72 to 83. The worked example above,
                // ColorBaseBlue500 at position 79, falls in this block.
                yield return ColorBaseBlue50;
                yield return ColorBaseBlue100;
                yield return ColorBaseBlue150;
                yield return ColorBaseBlue200;
                yield return ColorBaseBlue300;
                yield return ColorBaseBlue400;
                yield return ColorBaseBlue450;
                yield return ColorBaseBlue500;
                yield return ColorBaseBlue600;
                yield return ColorBaseBlue700;
                yield return ColorBaseBlue800;
                yield return ColorBaseBlue900;
                // Dark blue is hue index 7, covering positions 84 to 95. Like dark green, its name
                // strings use the hyphenated "dark-blue" prefix.
                yield return ColorBaseDarkBlue50;
                yield return ColorBaseDarkBlue100;
                yield return ColorBaseDarkBlue150;
                yield return ColorBaseDarkBlue200;
                yield return ColorBaseDarkBlue300;
                yield return ColorBaseDarkBlue400;
                yield return ColorBaseDarkBlue450;
                yield return ColorBaseDarkBlue500;
                yield return ColorBaseDarkBlue600;
                yield return ColorBaseDarkBlue700;
                yield return ColorBaseDarkBlue800;
                yield return ColorBaseDarkBlue900;
                // Pink is hue index 8, covering positions 96 to 107.
                yield return ColorBasePink50;
                yield return ColorBasePink100;
                yield return ColorBasePink150;
                yield return ColorBasePink200;
                yield return ColorBasePink300;
                yield return ColorBasePink400;
                yield return ColorBasePink450;
                yield return ColorBasePink500;
                yield return ColorBasePink600;
                yield return ColorBasePink700;
                yield return ColorBasePink800;
                yield return ColorBasePink900;
                // Purple is hue index 9, covering positions 108 to 119.
                yield return ColorBasePurple50;
                yield return ColorBasePurple100;
                yield return ColorBasePurple150;
                yield return ColorBasePurple200;
                yield return ColorBasePurple300;
                yield return ColorBasePurple400;
                yield return ColorBasePurple450;
                yield return ColorBasePurple500;
                yield return ColorBasePurple600;
                yield return ColorBasePurple700;
                yield return ColorBasePurple800;
                yield return ColorBasePurple900;
                // Brown is hue index 10, covering positions 120 to 131.
                yield return ColorBaseBrown50;
                yield return ColorBaseBrown100;
                yield return ColorBaseBrown150;
                yield return ColorBaseBrown200;
                yield return ColorBaseBrown300;
                yield return ColorBaseBrown400;
                yield return ColorBaseBrown450;
                yield return ColorBaseBrown500;
                yield return ColorBaseBrown600;
                yield return ColorBaseBrown700;
                yield return ColorBaseBrown800;
                yield return ColorBaseBrown900;
                // Grey is the last ramp, hue index 11, covering positions 132 to 143. Its values
                // run from #f9f9f9 at step 50 down to #555555 at step 900. Several font colours
                // below repeat grey literals.
                yield return ColorBaseGrey50;
                yield return ColorBaseGrey100;
                yield return ColorBaseGrey150;
                yield return ColorBaseGrey200;
                yield return ColorBaseGrey300;
                yield return ColorBaseGrey400;
                yield return ColorBaseGrey450;
                yield return ColorBaseGrey500;
                yield return ColorBaseGrey600;
                yield return ColorBaseGrey700;
                yield return ColorBaseGrey800;
                yield return ColorBaseGrey900;
                // White and black stand alone at positions 144 and 145, outside the 12-step ramps.
                // Any formula that assumes twelve entries per group stops at position 143.
                yield return ColorBaseWhite;
                yield return ColorBaseBlack;
                // The six font colours take positions 146 to 151. They are yielded as distinct
                // token objects even where their value strings repeat ramp values, so the sequence
                // has no duplicate names but does have duplicate values. Building a lookup keyed
                // by name works. Keying by value collides, for example on "#555555", which appears
                // three times.
                yield return ColorFontBase;
                yield return ColorFontSecondary;
                yield return ColorFontTertiary;
                yield return ColorFontWarn;
                yield return ColorFontSuggest;
                yield return ColorFontError;
                // The font sizes take positions 152 to 159. Tiny through Xxxl are listed in
                // ascending pixel order from 12px to 48px.
                yield return SizeFontTiny;
                yield return SizeFontSmall;
                yield return SizeFontMedium;
                yield return SizeFontLarge;
                yield return SizeFontXl;
                yield return SizeFontXxl;
                yield return SizeFontXxxl;
                // SizeFontBase comes after the largest size rather than beside the medium size it
                // matches. Code that assumes the size block is sorted by value will find 18px
                // after 48px at position 159.
                yield return SizeFontBase;
                // The font stack is the only token of its kind and sits at position 160, between
                // the sizes and the transition times.
                yield return FontFamilyBase;
                // The four transition durations close the sequence at positions 161 to 164.
                // TimeTransitionXl is the final element, so Last() returns it.
                yield return TimeTransitionShort;
                yield return TimeTransitionBase;
                yield return TimeTransitionLong;
                yield return TimeTransitionXl;
            }
        }

        /// <summary>
        /// Each constructor call passes the kebab-case name first and the value second. The name
        /// spells out the field name in lower case with hyphens, so ColorBaseRed50 becomes
        /// "color-base-red-50". Across each ramp the hex values go from near-white at step 50 to
        /// the deepest shade at 900, for example #ffeeef down to #9f0012 for red.
        /// </summary>
        public static readonly DesignToken ColorBaseRed50 = new DesignToken("color-base-red-50", "#ffeeef");
        public static readonly DesignToken ColorBaseRed100 = new DesignToken("color-base-red-100", "#ffe2e5");
        public static readonly DesignToken ColorBaseRed150 = new DesignToken("color-base-red-150", "#ffccd2");
        public static readonly DesignToken ColorBaseRed200 = new DesignToken("color-base-red-200", "#ffb7bf");
        public static readonly DesignToken ColorBaseRed300 = new DesignToken("color-base-red-300", "#ff97a3");
        public static readonly DesignToken ColorBaseRed400 = new DesignToken("color-base-red-400", "#f96778");
        public static readonly DesignToken ColorBaseRed450 = new DesignToken("color-base-red-450", "#f14558");
        public static readonly DesignToken ColorBaseRed500 = new DesignToken("color-base-red-500", "#ea2138");
        public static readonly DesignToken ColorBaseRed600 = new DesignToken("color-base-red-600", "#e2001a");
        public static readonly DesignToken ColorBaseRed700 = new DesignToken("color-base-red-700", "#cc0017");
        public static readonly DesignToken ColorBaseRed800 = new DesignToken("color-base-red-800", "#b50015");
        public static readonly DesignToken ColorBaseRed900 = new DesignToken("color-base-red-900", "#9f0012");
        /// <summary>
        /// Orange follows the same naming and light-to-dark pattern, from #fff5ef at 50 to #bf4800
        /// at 900. Values are lower-case six-digit hex strings with a leading '#', the same format
        /// as every other colour token here.
        /// </summary>
        public static readonly DesignToken ColorBaseOrange50 = new DesignToken("color-base-orange-50", "#fff5ef");
        public static readonly DesignToken ColorBaseOrange100 = new DesignToken("color-base-orange-100", "#ffefe5");
        public static readonly DesignToken ColorBaseOrange150 = new DesignToken("color-base-orange-150", "#ffe3d1");
        public static readonly DesignToken ColorBaseOrange200 = new DesignToken("color-base-orange-200", "#ffd7be");
        public static readonly DesignToken ColorBaseOrange300 = new DesignToken("color-base-orange-300", "#ffc19b");
        public static readonly DesignToken ColorBaseOrange400 = new DesignToken("color-base-orange-400", "#ffa670");
        public static readonly DesignToken ColorBaseOrange450 = new DesignToken("color-base-orange-450", "#ff9250");
        public static readonly DesignToken ColorBaseOrange500 = new DesignToken("color-base-orange-500", "#ff7e30");
        public static readonly DesignToken ColorBaseOrange600 = new DesignToken("color-base-orange-600", "#ff6b11");
        public static readonly DesignToken ColorBaseOrange700 = new DesignToken("color-base-orange-700", "#e95f0c");
        public static readonly DesignToken ColorBaseOrange800 = new DesignToken("color-base-orange-800", "#d65404");
        public static readonly DesignToken ColorBaseOrange900 = new DesignToken("color-base-orange-900", "#bf4800");
        /// <summary>
        /// Yellow runs from #fffaeb to #bf8800. The 900 value is repeated as a separate literal in
        /// ColorFontSuggest, so editing this field does not change that font colour.
        /// </summary>
        public static readonly DesignToken ColorBaseYellow50 = new DesignToken("color-base-yellow-50", "#fffaeb");
        public static readonly DesignToken ColorBaseYellow100 = new DesignToken("color-base-yellow-100", "#fff6de");
        public static readonly DesignToken ColorBaseYellow150 = new DesignToken("color-base-yellow-150", "#fff0cc");
        public static readonly DesignToken ColorBaseYellow200 = new DesignToken("color-base-yellow-200", "#ffeab6");
        public static readonly DesignToken ColorBaseYellow300 = new DesignToken("color-base-yellow-300", "#ffe39d");
        public static readonly DesignToken ColorBaseYellow400 = new DesignToken("color-base-yellow-400", "#ffd97b");
        public static readonly DesignToken ColorBaseYellow450 = new DesignToken("color-base-yellow-450", "#ffcf58");
        public static readonly DesignToken ColorBaseYellow500 = new DesignToken("color-base-yellow-500", "#ffc434");
        public static readonly DesignToken ColorBaseYellow600 = new DesignToken("color-base-yellow-600", "#ffbb11");
        public static readonly DesignToken ColorBaseYellow700 = new DesignToken("color-base-yellow-700", "#e9aa0c");
        public static readonly DesignToken ColorBaseYellow800 = new DesignToken("color-base-yellow-800", "#d69a04");
        public static readonly DesignToken ColorBaseYellow900 = new DesignToken("color-base-yellow-900", "#bf8800");
        /// <summary>
        /// Green runs from #f6faec at 50 to #618508 at 900.
        /// </summary>
        public static readonly DesignToken ColorBaseGreen50 = new DesignToken("color-base-green-50", "#f6faec");
        public static readonly DesignToken ColorBaseGreen100 = new DesignToken("color-base-green-100", "#f0f7df");
        public static readonly DesignToken ColorBaseGreen150 = new DesignToken("color-base-green-150", "#e8f2d0");
        public static readonly DesignToken ColorBaseGreen200 = new DesignToken("color-base-green-200", "#deedbc");
        public static readonly DesignToken ColorBaseGreen300 = new DesignToken("color-base-green-300", "#cee49c");
        public static readonly DesignToken ColorBaseGreen400 = new DesignToken("color-base-green-400", "#bedb79");
        public static readonly DesignToken ColorBaseGreen450 = new DesignToken("color-base-green-450", "#add154");
        public static readonly DesignToken ColorBaseGreen500 = new DesignToken("color-base-green-500", "#9bc730");
        public static readonly DesignToken ColorBaseGreen600 = new DesignToken("color-base-green-600", "#8abd0c");
        public static readonly DesignToken ColorBaseGreen700 = new DesignToken("color-base-green-700", "#7baa0b");
        public static readonly DesignToken ColorBaseGreen800 = new DesignToken("color-base-green-800", "#6e970a");
        public static readonly DesignToken ColorBaseGreen900 = new DesignToken("color-base-green-900", "#618508");
        /// <summary>
        /// Dark green runs from #eaf4ec to #006917. The field names join the two words (DarkGreen),
        /// while the name strings hyphenate them (dark-green).
        /// </summary>
        public static readonly DesignToken ColorBaseDarkGreen50 = new DesignToken("color-base-dark-green-50", "#eaf4ec");
        public static readonly DesignToken ColorBaseDarkGreen100 = new DesignToken("color-base-dark-green-100", "#dff2e3");
        public static readonly DesignToken ColorBaseDarkGreen150 = new DesignToken("color-base-dark-green-150", "#ccecd3");
        public static readonly DesignToken ColorBaseDarkGreen200 = new DesignToken("color-base-dark-green-200", "#b1dfbb");
        public static readonly DesignToken ColorBaseDarkGreen300 = new DesignToken("color-base-dark-green-300", "#93d3a2");
        public static readonly DesignToken ColorBaseDarkGreen400 = new DesignToken("color-base-dark-green-400", "#72c584");
        public static readonly DesignToken ColorBaseDarkGreen450 = new DesignToken("color-base-dark-green-450", "#4cb563");
        public static readonly DesignToken ColorBaseDarkGreen500 = new DesignToken("color-base-dark-green-500", "#26a642");
        public static readonly DesignToken ColorBaseDarkGreen600 = new DesignToken("color-base-dark-green-600", "#009621");
        public static readonly DesignToken ColorBaseDarkGreen700 = new DesignToken("color-base-dark-green-700", "#00871e");
        public static readonly DesignToken ColorBaseDarkGreen800 = new DesignToken("color-base-dark-green-800", "#00781a");
        public static readonly DesignToken ColorBaseDarkGreen900 = new DesignToken("color-base-dark-green-900", "#006917");
        /// <summary>
        /// Cyan runs from #e3f0f5 at 50 to #006b8a at 900.
        /// </summary>
        public static readonly DesignToken ColorBaseCyan50 = new DesignToken("color-base-cyan-50", "#e3f0f5");
        public static readonly DesignToken ColorBaseCyan100 = new DesignToken("color-base-cyan-100", "#d5eff8");
        public static readonly DesignToken ColorBaseCyan150 = new DesignToken("color-base-cyan-150", "#c2e8f3");
        public static readonly DesignToken ColorBaseCyan200 = new DesignToken("color-base-cyan-200", "#aee0ef");
        public static readonly DesignToken ColorBaseCyan300 = new DesignToken("color-base-cyan-300", "#92d4e7");
        public static readonly DesignToken ColorBaseCyan400 = new DesignToken("color-base-cyan-400", "#70c7e0");
        public static readonly DesignToken ColorBaseCyan450 = new DesignToken("color-base-cyan-450", "#43b4d6");
        public static readonly DesignToken ColorBaseCyan500 = new DesignToken("color-base-cyan-500", "#19a3cb");
        public static readonly DesignToken ColorBaseCyan600 = new DesignToken("color-base-cyan-600", "#0099c5");
        public static readonly DesignToken ColorBaseCyan700 = new DesignToken("color-base-cyan-700", "#008ab2");
        public static readonly DesignToken ColorBaseCyan800 = new DesignToken("color-base-cyan-800", "#007a9e");
        public static readonly DesignToken ColorBaseCyan900 = new DesignToken("color-base-cyan-900", "#006b8a");
        /// <summary>
        /// Blue runs from #e7f1fa at 50 to #0968af at 900.
        /// </summary>
        public static readonly DesignToken ColorBaseBlue50 = new DesignToken("color-base-blue-50", "#e7f1fa");
        public static readonly DesignToken ColorBaseBlue100 = new DesignToken("color-base-blue-100", "#d6eeff");
        public static readonly DesignToken ColorBaseBlue150 = new DesignToken("color-base-blue-150", "#c7e7ff");
        public static readonly DesignToken ColorBaseBlue200 = new DesignToken("color-base-blue-200", "#b1deff");
        public static readonly DesignToken ColorBaseBlue300 = new DesignToken("color-base-blue-300", "#8ecfff");
        public static readonly DesignToken ColorBaseBlue400 = new DesignToken("color-base-blue-400", "#6ac0ff");
        public static readonly DesignToken ColorBaseBlue450 = new DesignToken("color-base-blue-450", "#4ab2ff");
        public static readonly DesignToken ColorBaseBlue500 = new DesignToken("color-base-blue-500", "#2ba4ff");
        public static readonly DesignToken ColorBaseBlue600 = new DesignToken("color-base-blue-600", "#0d98ff");
        public static readonly DesignToken ColorBaseBlue700 = new DesignToken("color-base-blue-700", "#0c88e6");
        public static readonly DesignToken ColorBaseBlue800 = new DesignToken("color-base-blue-800", "#0a77ca");
        public static readonly DesignToken ColorBaseBlue900 = new DesignToken("color-base-blue-900", "#0968af");
        /// <summary>
        /// Dark blue runs from #e1ebf6 to #0e4883, with the same field-name and name-string pattern
        /// as dark green.
        /// </summary>
        public static readonly DesignToken ColorBaseDarkBlue50 = new DesignToken("color-base-dark-blue-50", "#e1ebf6");
        public static readonly DesignToken ColorBaseDarkBlue100 = new DesignToken("color-base-dark-blue-100", "#d3e6fa");
        public static readonly DesignToken ColorBaseDarkBlue150 = new DesignToken("color-base-dark-blue-150", "#b9d7f5");
        public static readonly DesignToken ColorBaseDarkBlue200 = new DesignToken("color-base-dark-blue-200", "#9bc6f2");
        public static readonly DesignToken ColorBaseDarkBlue300 = new DesignToken("color-base-dark-blue-300", "#77afe7");
        public static readonly DesignToken ColorBaseDarkBlue400 = new DesignToken("color-base-dark-blue-400", "#5198e0");
        public static readonly DesignToken ColorBaseDarkBlue450 = new DesignToken("color-base-dark-blue-450", "#3a85d1");
        public static readonly DesignToken ColorBaseDarkBlue500 = new DesignToken("color-base-dark-blue-500", "#2576c7");
        public static readonly DesignToken ColorBaseDarkBlue600 = new DesignToken("color-base-dark-blue-600", "#1467ba");
        public static readonly DesignToken ColorBaseDarkBlue700 = new DesignToken("color-base-dark-blue-700", "#125da8");
        public static readonly DesignToken ColorBaseDarkBlue800 = new DesignToken("color-base-dark-blue-800", "#105295");
        public static readonly DesignToken ColorBaseDarkBlue900 = new DesignToken("color-base-dark-blue-900", "#0e4883");
        /// <summary>
        /// Pink runs from #fce6f3 at 50 to #8a0f55 at 900.
        /// </summary>
        public static readonly DesignToken ColorBasePink50 = new DesignToken("color-base-pink-50", "#fce6f3");
        public static readonly DesignToken ColorBasePink100 = new DesignToken("color-base-pink-100", "#fad5eb");
        public static readonly DesignToken ColorBasePink150 = new DesignToken("color-base-pink-150", "#f7bbdd");
        public static readonly DesignToken ColorBasePink200 = new DesignToken("color-base-pink-200", "#f2a1cf");
        public static readonly DesignToken ColorBasePink300 = new DesignToken("color-base-pink-300", "#ec78ba");
        public static readonly DesignToken ColorBasePink400 = new DesignToken("color-base-pink-400", "#e755a8");
        public static readonly DesignToken ColorBasePink450 = new DesignToken("color-base-pink-450", "#d94397");
        public static readonly DesignToken ColorBasePink500 = new DesignToken("color-base-pink-500", "#cc2f89");
        public static readonly DesignToken ColorBasePink600 = new DesignToken("color-base-pink-600", "#c41579");
        public static readonly DesignToken ColorBasePink700 = new DesignToken("color-base-pink-700", "#b4136e");
        public static readonly DesignToken ColorBasePink800 = new DesignToken("color-base-pink-800", "#a01163");
        public static readonly DesignToken ColorBasePink900 = new DesignToken("color-base-pink-900", "#8a0f55");
        /// <summary>
        /// Purple runs from #f4e2f6 at 50 to #450b4f at 900.
        /// </summary>
        public static readonly DesignToken ColorBasePurple50 = new DesignToken("color-base-purple-50", "#f4e2f6");
        public static readonly DesignToken ColorBasePurple100 = new DesignToken("color-base-purple-100", "#eccff0");
        public static readonly DesignToken ColorBasePurple150 = new DesignToken("color-base-purple-150", "#dab2e0");
        public static readonly DesignToken ColorBasePurple200 = new DesignToken("color-base-purple-200", "#c792cf");
        public static readonly DesignToken ColorBasePurple300 = new DesignToken("color-base-purple-300", "#ab66b4");
        public static readonly DesignToken ColorBasePurple400 = new DesignToken("color-base-purple-400", "#93459e");
        public static readonly DesignToken ColorBasePurple450 = new DesignToken("color-base-purple-450", "#823591");
        public static readonly DesignToken ColorBasePurple500 = new DesignToken("color-base-purple-500", "#772386");
        public static readonly DesignToken ColorBasePurple600 = new DesignToken("color-base-purple-600", "#6c127b");
        public static readonly DesignToken ColorBasePurple700 = new DesignToken("color-base-purple-700", "#5e106b");
        public static readonly DesignToken ColorBasePurple800 = new DesignToken("color-base-purple-800", "#530d5e");
        public static readonly DesignToken ColorBasePurple900 = new DesignToken("color-base-purple-900", "#450b4f");
        /// <summary>
        /// Brown runs from #f2eae4 at 50 to #3f2915 at 900.
        /// </summary>
        public static readonly DesignToken ColorBaseBrown50 = new DesignToken("color-base-brown-50", "#f2eae4");
        public static readonly DesignToken ColorBaseBrown100 = new DesignToken("color-base-brown-100", "#eadcd2");
        public static readonly DesignToken ColorBaseBrown150 = new DesignToken("color-base-brown-150", "#d8c4b3");
        public static readonly DesignToken ColorBaseBrown200 = new DesignToken("color-base-brown-200", "#bca38d");
        public static readonly DesignToken ColorBaseBrown300 = new DesignToken("color-base-brown-300", "#a08165");
        public static readonly DesignToken ColorBaseBrown400 = new DesignToken("color-base-brown-400", "#8b6747");
        public static readonly DesignToken ColorBaseBrown450 = new DesignToken("color-base-brown-450", "#755438");
        public static readonly DesignToken ColorBaseBrown500 = new DesignToken("color-base-brown-500", "#65472b");
        public static readonly DesignToken ColorBaseBrown600 = new DesignToken("color-base-brown-600", "#593b20");
        public static readonly DesignToken ColorBaseBrown700 = new DesignToken("color-base-brown-700", "#4f351d");
        public static readonly DesignToken ColorBaseBrown800 = new DesignToken("color-base-brown-800", "#462f1b");
        public static readonly DesignToken ColorBaseBrown900 = new DesignToken("color-base-brown-900", "#3f2915");
        /// <summary>
        /// Grey uses equal red, green and blue digits at every step. Steps 600 and 900 hold the
        /// literals that ColorFontTertiary and ColorFontSecondary also use.
        /// </summary>
        public static readonly DesignToken ColorBaseGrey50 = new DesignToken("color-base-grey-50", "#f9f9f9");
        public static readonly DesignToken ColorBaseGrey100 = new DesignToken("color-base-grey-100", "#f3f3f3");
        public static readonly DesignToken ColorBaseGrey150 = new DesignToken("color-base-grey-150", "#eeeeee");
        public static readonly DesignToken ColorBaseGrey200 = new DesignToken("color-base-grey-200", "#e5e5e5");
        public static readonly DesignToken ColorBaseGrey300 = new DesignToken("color-base-grey-300", "#d9d9d9");
        public static readonly DesignToken ColorBaseGrey400 = new DesignToken("color-base-grey-400", "#cccccc");
        public static readonly DesignToken ColorBaseGrey450 = new DesignToken("color-base-grey-450", "#bbbbbb");
        public static readonly DesignToken ColorBaseGrey500 = new DesignToken("color-base-grey-500", "#aaaaaa");
        public static readonly DesignToken ColorBaseGrey600 = new DesignToken("color-base-grey-600", "#999999");
        public static readonly DesignToken ColorBaseGrey700 = new DesignToken("color-base-grey-700", "#777777");
        public static readonly DesignToken ColorBaseGrey800 = new DesignToken("color-base-grey-800", "#666666");
        public static readonly DesignToken ColorBaseGrey900 = new DesignToken("color-base-grey-900", "#555555");
        /// <summary>
        /// The literal "#ffffff" is the lightest value in the set.
        /// </summary>
        public static readonly DesignToken ColorBaseWhite = new DesignToken("color-base-white", "#ffffff");
        /// <summary>
        /// The black token holds "#111111", not "#000000". ColorFontBase repeats that same literal.
        /// </summary>
        public static readonly DesignToken ColorBaseBlack = new DesignToken("color-base-black", "#111111");

        /// <summary>
        /// The font colours hold their own string literals rather than referring to the base
        /// fields. For example, ColorFontBase and ColorBaseBlack both read "#111111" but are
        /// separate objects, and changing one value leaves the other as it is.
        /// </summary>
        public static readonly DesignToken ColorFontBase = new DesignToken("color-font-base", "#111111");
        /// <summary>
        /// This secondary font colour shares "#555555" with ColorBaseGrey900 as a separate literal.
        /// </summary>
        public static readonly DesignToken ColorFontSecondary = new DesignToken("color-font-secondary", "#555555");
        /// <summary>
        /// This tertiary font colour shares "#999999" with ColorBaseGrey600 as a separate literal.
        /// </summary>
        public static readonly DesignToken ColorFontTertiary = new DesignToken("color-font-tertiary", "#999999");
        /// <summary>
        /// This warning font colour carries the same "#555555" literal as ColorFontSecondary and
        /// ColorBaseGrey900, so three tokens share one value.
        /// </summary>
        public static readonly DesignToken ColorFontWarn = new DesignToken("color-font-warn", "#555555");
        /// <summary>
        /// This suggestion font colour holds the same literal as ColorBaseYellow900, "#bf8800".
        /// </summary>
        public static readonly DesignToken ColorFontSuggest = new DesignToken("color-font-suggest", "#bf8800");
        /// <summary>
        /// This error font colour holds the same literal as ColorBaseRed700, "#cc0017".
        /// </summary>
        public static readonly DesignToken ColorFontError = new DesignToken("color-font-error", "#cc0017");

        /// <summary>
        /// The size values are strings with a "px" suffix, not numbers, so any arithmetic on them
        /// needs parsing first. From Tiny to Xxxl they rise 12, 14, 18, 22, 24, 32, 48.
        /// </summary>
        public static readonly DesignToken SizeFontTiny = new DesignToken("size-font-tiny", "12px");
        public static readonly DesignToken SizeFontSmall = new DesignToken("size-font-small", "14px");
        public static readonly DesignToken SizeFontMedium = new DesignToken("size-font-medium", "18px");
        public static readonly DesignToken SizeFontLarge = new DesignToken("size-font-large", "22px");
        public static readonly DesignToken SizeFontXl = new DesignToken("size-font-xl", "24px");
        public static readonly DesignToken SizeFontXxl = new DesignToken("size-font-xxl", "32px");
        public static readonly DesignToken SizeFontXxxl = new DesignToken("size-font-xxxl", "48px");
        /// <summary>
        /// The base size is a separate token whose value, "18px", is the same literal as
        /// SizeFontMedium. The two can be changed independently.
        /// </summary>
        public static readonly DesignToken SizeFontBase = new DesignToken("size-font-base", "18px");

        /// <summary>
        /// The value is a comma-separated list of font names with a generic fallback at the end.
        /// Names containing spaces are wrapped in single quotes inside the C# string.
        /// </summary>
        public static readonly DesignToken FontFamilyBase = new DesignToken("font-family-base", "'Lato', 'Segoe UI Light', 'Segoe UI', sans-serif");

        /// <summary>
        /// The durations are strings with an "ms" suffix: 275, 300, 600 and 1000. The short value
        /// is only 25ms below the base value.
        /// </summary>
        public static readonly DesignToken TimeTransitionShort = new DesignToken("time-transition-short", "275ms");
        public static readonly DesignToken TimeTransitionBase = new DesignToken("time-transition-base", "300ms");
        public static readonly DesignToken TimeTransitionLong = new DesignToken("time-transition-long", "600ms");
        /// <summary>
        /// The longest duration is written as "1000ms" rather than in seconds, so every time token
        /// keeps the same unit suffix.
        /// </summary>
        public static readonly DesignToken TimeTransitionXl = new DesignToken("time-transition-xl", "1000ms");
    }
}
