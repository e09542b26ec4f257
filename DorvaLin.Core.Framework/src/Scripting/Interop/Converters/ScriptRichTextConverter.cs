/*
 * Turns a script value tree into a RichText. Arrays are walked recursively in order, and
 * dictionaries with a string "type" key are read as formatting nodes. Any other non-null value
 * becomes plain text through ScriptValueConverter. One RichTextBuilder is shared across the
 * recursion: it holds the inline nodes of the open paragraph, the finished structure, and the
 * current style. Each formatting node saves the style before it runs and restores it afterwards,
 * so bold or italic covers only that node's children.
 */
namespace DorvaLin.Core.Framework.Scripting.Interop.Converters
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using VelreRa.Extensions;

    using Common.Text.RichTexts;
    using Common.Text.RichTexts.Content;
    using Common.Text.RichTexts.Structure;

    using LorleRix.DomainEntity;

    /// <summary>
    ///     A valueconverter for converting scriptvalues to a richtext.
    /// </summary>
    public static class ScriptRichTextConverter
    {
        /// <summary>
        /// Each newline form and each tab becomes one space; "\r\n" and "\n\r" are listed first so
        /// they match as one unit, so "a\r\nb" becomes "a b" and not "a  b".
        /// </summary>
        private static readonly Regex WhiteSpaceControlCharactersRegex = new Regex("\\r\\n|\\n\\r|\\n|\\r|\\t", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant, System.TimeSpan.FromSeconds(1));
        /// <summary>
        /// Vertical tab, form feed and NUL are removed outright rather than replaced.
        /// </summary>
        private static readonly Regex RemoveControlCharactersRegex = new Regex("\\v|\\f|\\0", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant, System.TimeSpan.FromSeconds(1));
        private static readonly Regex LinkUrlRegex = new Regex("^(?<scheme>[^\\s:]+):[\\/]*(?<path>.*)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant, System.TimeSpan.FromSeconds(1));

        /// <summary>
        ///     Convert the <paramref name="objectValue" /> to a rich text.
        /// </summary>
        /// <param name="objectValue">The value to convert.</param>
        /// <returns>The richtext object.</returns>
        public static RichText Convert(object objectValue)
        {
            // A fresh builder per call means no style or content carries over between conversions.
            RichTextBuilder builder = new RichTextBuilder();
            AddRichTextContent(builder, objectValue);

            // Build also flushes any content left in the last open paragraph.
            return builder.Build();
        }

        private static void AddRichTextContent(RichTextBuilder builder, object value)
        {
            // Array elements are added in place into the same paragraph, with no separator between
            // them.
            if (value is object[] valueAsArray)
            {
                AddRichTextContent(builder, valueAsArray);
                return;
            }

            // A dictionary without a string "type" key is not a formatting node and falls through
            // to be converted to text as a whole.
            if (value is ScriptValues.DictionaryValue dictionaryValue
                && dictionaryValue.TryGetValue("type", out string type))
            {
                AddRichTextContentFormattedContent(builder, type, dictionaryValue);
                return;
            }

            AddRichTextContentObjectContent(builder, value);
        }

        private static void AddRichTextContent(RichTextBuilder builder, object[] values)
        {
            foreach (object value in values)
            {
                AddRichTextContent(builder, value);
            }
        }

        private static void AddRichTextContentFormattedContent(RichTextBuilder builder, string type, ScriptValues.DictionaryValue formattedNode)
        {
            RichTextTextStyle startingStyle = builder.CurrentStyle;

            // An unknown type adds nothing, including its children.
            switch (type)
            {
                case "horizontalRule":
                    builder.AddHorizontalRule();
                    break;
                case "lineBreak":
                    builder.AddLineBreak();
                    break;
                case "plain":
                    AddRichTextPlainTextContent(builder, formattedNode);
                    break;
                case "link":
                    AddRichTextLinkFormattedContent(builder, formattedNode);
                    break;
                case "bold":
                    // ApplyStyle ORs flags, so bold nested inside italic yields both styles.
                    builder.ApplyStyle(RichTextTextStyle.Bold);
                    AddRichTextChildFormattedContent(builder, formattedNode);
                    break;
                case "italic":
                    builder.ApplyStyle(RichTextTextStyle.Italic);
                    AddRichTextChildFormattedContent(builder, formattedNode);
                    break;
                case "monospace":
                    // Monospace content is fenced into its own paragraph: open content before it
                    // is closed, and content after it starts a new one.
                    builder.NewParagraph();
                    builder.ApplyStyle(RichTextTextStyle.Monospace);
                    AddRichTextChildFormattedContent(builder, formattedNode);
                    builder.NewParagraph();
                    break;
                case "paragraph":
                    builder.NewParagraph();
                    AddRichTextChildFormattedContent(builder, formattedNode);
                    builder.NewParagraph();
                    break;
                case "group":
                    AddRichTextChildFormattedContent(builder, formattedNode);
                    break;
                default:
                    break;
            }

            // Restoring the saved style keeps later siblings unstyled; for example, a bold node
            // followed by a plain node leaves the plain text without bold.
            builder.ResetStyle(startingStyle);
        }

        private static void AddRichTextContentObjectContent(RichTextBuilder builder, object value)
        {
            if (value == null)
            {
                return;
            }

            // Every non-null leaf is converted to string and takes the current style.
            builder.AddText((string)ScriptValueConverter.ConvertValue(value, typeof(string)));
        }

        private static void AddRichTextPlainTextContent(RichTextBuilder builder, ScriptValues.DictionaryValue formattedNode)
        {
            // A plain node without a string "text" entry adds nothing.
            if (!formattedNode.TryGetValue("text", out string text))
            {
                return;
            }

            // The text is reassigned only when a replacement finishes, so on timeout it is added
            // as it stood before the step that timed out.
            try
            {
                text = WhiteSpaceControlCharactersRegex.Replace(text, " ");
                text = RemoveControlCharactersRegex.Replace(text, string.Empty);
            }
            catch (RegexMatchTimeoutException)
            {
                // Ignore if timed out
            }

            builder.AddText(text);
        }

        private static void AddRichTextChildFormattedContent(RichTextBuilder builder, ScriptValues.DictionaryValue formattedNode)
        {
            // Children that are missing or not an array are skipped silently.
            if (formattedNode.TryGetValue("children", out object[] children))
            {
                foreach (object child in children)
                {
                    AddRichTextContent(builder, child);
                }
            }
        }

        private static void AddRichTextLinkFormattedContent(RichTextBuilder builder, ScriptValues.DictionaryValue formattedNode)
        {
            string text = string.Empty;

            // Try get text
            if (formattedNode.TryGetValue("children", out object[] children))
            {
                // The link label joins, with no separator, the "text" values of direct dictionary
                // children only; nested nodes, non-dictionary children and child styles are not
                // used.
                text = string.Join("", children
                    .OfType<ScriptValues.DictionaryValue>()
                    .SelectByTry(delegate (ScriptValues.DictionaryValue child, out string childText)
                    {
                        return child.TryGetValue("text", out childText);
                    }));
            }

            string linkType;
            string target;

            // Any string "target" makes this branch succeed, so a data object link is tried only
            // when "target" is not a string, such as a nested dictionary.
            if (TryGetRichTextUrlLink(formattedNode, out linkType, out target))
            {
                switch (linkType)
                {
                    case "URL":
                        builder.AddUrlLink(text, target);
                        break;
                    case "E-MAIL":
                        builder.AddEmailLink(text, target);
                        break;
                    case "PHONE":
                    case "FAX":
                        builder.AddPhoneLink(text, target);
                        break;
                    // An unrecognised link type adds nothing, so the label text is lost as well.
                    default:
                        break;
                }
            }
            else
            {
                ObjectTypeName objectTypeName;
                GUID guid;
                if (TryGetRichTextDataObjectLink(formattedNode, out objectTypeName, out guid))
                {
                    builder.AddDataObjectLink(text, objectTypeName, guid);
                }
            }
        }

        /// <summary>
        /// Returns true whenever "target" is a string; linkType is then filled from the node,
        /// defaults to "URL", and is overridden when the target carries a scheme.
        /// </summary>
        private static bool TryGetRichTextUrlLink(ScriptValues.DictionaryValue formattedNode, out string linkType, out string target)
        {
            linkType = null;

            if (!formattedNode.TryGetValue("target", out target))
            {
                return false;
            }

            // An explicit linkType survives only when the target has no "scheme:" prefix, because
            // a regex match below replaces it.
            if (!formattedNode.TryGetValue("linkType", out linkType))
            {
                linkType = "URL";
            }

            try
            {
                var match = LinkUrlRegex.Match(target);
                if (match.Success)
                {
                    // The scheme comparison is case-sensitive even though the regex ignores case,
                    // so "TEL:123" ends up as a URL.
                    switch (match.Groups["scheme"].Value)
                    {
                        case "tel":
                            linkType = "PHONE";
                            target = match.Groups["path"].Value;
                            break;
                        case "mailto":
                            linkType = "E-MAIL";
                            target = match.Groups["path"].Value;
                            break;
                        default:
                            linkType = "URL";
                            // The pattern is anchored at both ends, so match.Value is the whole
                            // target and URLs keep their scheme and slashes.
                            target = match.Value;
                            break;
                    }
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // Ignore if timed out
            }

            return true;
        }

        private static bool TryGetRichTextDataObjectLink(ScriptValues.DictionaryValue formattedNode, out ObjectTypeName objectTypeName, out GUID guid)
        {
            objectTypeName = null;
            guid = null;

            // All four lookups must succeed; because of short-circuiting, the gguid is parsed
            // before objectType is read.
            if (!formattedNode.TryGetValue("target", out ScriptValues.DictionaryValue targetNode)
                || !targetNode.TryGetValue("gguid", out string gguid)
                || !GUID.TryParse(gguid, out guid)
                || !targetNode.TryGetValue("objectType", out object objectType))
            {
                return false;
            }

            // objectType may be a script type definition or a plain type name; any other kind
            // leaves objectTypeName null, and the method returns false.
            if (objectType is Data.ScriptObjectTypeDefinition typeDefinition)
            {
                objectTypeName = (ObjectTypeName)typeDefinition.Name;
            }
            else if (objectType is string typeName)
            {
                objectTypeName = (ObjectTypeName)typeName;
            }

            return objectTypeName != null && guid != null;
        }

        /// <summary>
        /// Collects inline nodes into paragraphs; styles are flags that are combined on entry and
        /// restored by the caller on exit.
        /// </summary>
        private class RichTextBuilder
        {
            /// <summary>
            /// Finished paragraphs and horizontal rules, in document order.
            /// </summary>
            private readonly List<RichTextStructureNode> _structure;
            /// <summary>
            /// Inline nodes of the paragraph that is still open.
            /// </summary>
            private readonly List<RichTextContentNode> _currentContent;

            public RichTextTextStyle CurrentStyle { get; private set; }

            public RichTextBuilder()
            {
                this._structure = new List<RichTextStructureNode>();
                this._currentContent = new List<RichTextContentNode>();
            }

            public void ApplyStyle(RichTextTextStyle style)
            {
                // Adds flags to the current style instead of replacing it, so nested styles
                // accumulate.
                this.CurrentStyle |= style;
            }

            public void ResetStyle(RichTextTextStyle style)
            {
                // Replaces the whole style, which lets a caller undo any flags applied since it
                // saved the style.
                this.CurrentStyle = style;
            }

            public void AddText(string text)
            {
                this._currentContent.Add(new RichTextText(text, this.CurrentStyle));
            }

            public void AddLineBreak()
            {
                this._currentContent.Add(new RichTextLineBreak());
            }

            public void AddUrlLink(string text, string url)
            {
                this._currentContent.Add(new RichTextLink(text, this.CurrentStyle, new Common.Interaction.Requests.OpenUrlInteractionRequest(url)));
            }

            public void AddPhoneLink(string text, string phoneNumber)
            {
                this._currentContent.Add(new RichTextLink(text, this.CurrentStyle, new Common.Interaction.Requests.MakePhoneCallInteractionRequest(phoneNumber)));
            }

            public void AddEmailLink(string text, string email)
            {
                this._currentContent.Add(new RichTextLink(text, this.CurrentStyle, new Common.Interaction.Requests.SendEmailInteractionRequest(email)));
            }

            public void AddDataObjectLink(string text, ObjectTypeName objectTypeName, GUID guid)
            {
                this._currentContent.Add(new RichTextLink(text, this.CurrentStyle, new Common.Interaction.Requests.OpenRecordInteractionRequest(objectTypeName, guid)));
            }

            public void AddHorizontalRule()
            {
                // The open paragraph is closed first so the rule lands after the text that
                // preceded it.
                this.FinishParagraph();

                this._structure.Add(new RichTextHorizontalRule());
            }

            public void NewParagraph()
            {
                this.FinishParagraph();
            }

            private void FinishParagraph()
            {
                // Empty paragraphs are never emitted, so back-to-back NewParagraph calls, for
                // example a paragraph nested in a paragraph, produce no blank entries.
                if (!this._currentContent.Any())
                {
                    return;
                }

                this._structure.Add(new RichTextParagraph(this._currentContent));
                this._currentContent.Clear();
            }

            public RichText Build()
            {
                // Closes the trailing paragraph; without this, content after the last boundary
                // would be dropped.
                this.FinishParagraph();

                return new RichText(this._structure);
            }
        }
    }
}
