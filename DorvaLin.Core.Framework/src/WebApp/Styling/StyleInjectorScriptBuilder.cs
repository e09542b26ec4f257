/*
 * Generates a JavaScript snippet that creates link and style elements and attaches them to the
 * page head. Stylesheet links are written into the shared buffer as soon as they are appended.
 * Style rules are only collected and are rendered during Build, which splits them by the custom
 * flag. Standard rules go into a plain style element, and custom rules go into a style element
 * nested inside a custom-style element. URLs, selectors and values are inserted verbatim into the
 * script text. Build appends to the same buffer each time, so calling it twice emits the styles
 * twice.
 */
namespace DorvaLin.Core.Framework.WebApp.Styling
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using VelreRa.Extensions;

    public class StyleInjectorScriptBuilder
    {
        /// <summary>
        /// AppendElement compares the parent name against this value to choose the guarded
        /// attachment to the head.
        /// </summary>
        private const string ELEMENT_HEAD = "document.head";
        /// <summary>
        /// Accumulates the whole script: links are added at append time, styles only during Build.
        /// </summary>
        private readonly StringBuilder _stringBuilder = new StringBuilder();

        private readonly IList<StyleCollection> _styleCollections = new List<StyleCollection>();

        public StyleInjectorScriptBuilder AppendExternalStylesheet(string url)
        {
            this.AppendElement("link", "linkElement", ELEMENT_HEAD,
                stringBuilder =>
                                   {
                                       stringBuilder.AppendLine("linkElement.setAttribute(\"href\", \"" + url + "\");");
                                       stringBuilder.AppendLine("linkElement.setAttribute(\"rel\", \"stylesheet\");");
                                   });

            return this;
        }

        public StyleInjectorScriptBuilder AppendStyle(string selector, bool isCustomStyle, Action<StyleCollection> styleConfigurator)
        {
            var styleCollection = new StyleCollection(selector, isCustomStyle);
            this._styleCollections.Add(styleCollection);

            // The configurator runs at once, but the collection is already in the list, so
            // whatever it adds is read later by Build.
            styleConfigurator(styleCollection);

            return this;
        }

        public string Build()
        {
            // Partitions the collections on IsCustomStyle into custom and standard groups, so each
            // group gets its own element.
            this._styleCollections.Bucketize(styleCollection => styleCollection.IsCustomStyle, out var customStyleCollections, out var standardStyleCollections);

            var styles = this.CreateStyles(standardStyleCollections);

            // An empty group renders to an empty string, so no element is emitted for it.
            if (!string.IsNullOrEmpty(styles))
            {
                this.AppendElement("style", "styleElement", ELEMENT_HEAD,
                    stringBuilder =>
                                                       {
                                                           stringBuilder.AppendLine("styleElement.innerText = \"" + styles + "\";");
                                                       });
            }

            var customStyles = this.CreateStyles(customStyleCollections);

            if (!string.IsNullOrEmpty(customStyles))
            {
                // The wrapper is declared first, then its configurator emits the inner style
                // element with customStyleElement as parent. The inner element therefore takes the
                // direct appendChild branch and is attached before the wrapper reaches the head.
                this.AppendElement("custom-style", "customStyleElement", ELEMENT_HEAD,
                    stringBuilder =>
                        {
                            this.AppendElement("style", "customStyleInnerElement", "customStyleElement",
                                innerStringBuilder =>
                                    {
                                        innerStringBuilder.AppendLine("customStyleInnerElement.innerText = \"" + customStyles + "\";");
                                    });
                        });
            }

            return this._stringBuilder.ToString();
        }

        private void AppendElement(string tagName, string elementVariableName, string parentElement, Action<StringBuilder> elementConfigurator)
        {
            // The creation line comes first so that lines written by the configurator can
            // reference the variable.
            this._stringBuilder.AppendLine("var " + elementVariableName + " = document.createElement(\"" + tagName + "\");");

            elementConfigurator(this._stringBuilder);

            // Only document.head gets the guard: if the head does not exist yet when the script
            // runs, attachment waits for DOMContentLoaded. Any other parent is taken to be a
            // variable declared earlier in the script.
            if (parentElement.Equals(ELEMENT_HEAD, StringComparison.Ordinal))
            {
                this._stringBuilder.AppendLine("if (" + parentElement + ") {");
                this._stringBuilder.AppendLine("    " + parentElement + ".appendChild(" + elementVariableName + ");");
                this._stringBuilder.AppendLine("} else {");
                this._stringBuilder.AppendLine("    document.addEventListener(\"DOMContentLoaded\", function(event) {");
                this._stringBuilder.AppendLine("        " + parentElement + ".appendChild(" + elementVariableName + ");");
                this._stringBuilder.AppendLine("    });");
                this._stringBuilder.AppendLine("}");
            }
            else
            {
                this._stringBuilder.AppendLine(parentElement + ".appendChild(" + elementVariableName + ");");
            }
        }

        /// <summary>
        /// Renders each collection as selector, braces and declarations. For example, selector a
        /// with color red gives "a { color: red;  } ": the last declaration's trailing space plus "
        /// } " leaves two spaces before the brace.
        /// </summary>
        private string CreateStyles(IEnumerable<StyleCollection> styleCollections)
        {
            var styles = new StringBuilder();

            foreach (var styleCollection in styleCollections)
            {
                styles.Append(styleCollection.Selector);
                styles.Append(" { ");

                foreach (var style in styleCollection.Styles)
                {
                    styles.Append(style.Key + ": " + style.Value + "; ");
                }

                styles.Append(" } ");
            }

            return styles.ToString();
        }
    }
}
