/*
 * Turns view-definition XML into a sort order and a set of display columns. FromXml loads the
 * document, and ParseViewData reads the children of the root's sortColumns and displayColumns
 * elements through ReadChildren. Entries without a name are dropped. Empty input, or any exception
 * while loading or parsing, gives null rather than a partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Data.Views
{
    internal class ViewData : IViewData
    {
        public IReadOnlyList<IQueryOrdering> SortOrder { get; }

        public DisplayColumn[] DisplayColumns { get; }

        /// <summary>
        /// Example: a root holding a sortColumns child with one entry named A with direction desc,
        /// and a displayColumns child with one entry named A with width 120, yields one descending
        /// ordering on A and one column A with width 120.
        /// </summary>
        internal static ViewData FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            try
            {
                var defaultViewXml = new XmlDocument();
                defaultViewXml.LoadXml(xml); // The root element is viewData.
                return ParseViewData(defaultViewXml.DocumentElement);
            }
            catch
            {
                // No exception handling needed, as parsing might fail.
                return null;
            }
        }

        private static ViewData ParseViewData(XmlNode viewData)
        {
            // ToArray forces the lazy sequences here, so parsing errors surface inside FromXml's
            // try block and become a null result.
            IQueryOrdering[] sortColumns = ReadSortColumns(viewData).ToArray();

            DisplayColumn[] displayColumns = ReadDisplayColumns(viewData).ToArray();

            return new ViewData(sortColumns, displayColumns);
        }

        private static IEnumerable<IQueryOrdering> ReadSortColumns(XmlNode viewData)
        {
            return ReadChildren(viewData, "sortColumns", sortColumn =>
            {
                // Child nodes without attributes, such as text or comment nodes, make this indexer
                // access throw, which FromXml turns into a null result.
                var name = sortColumn.Attributes["name"]?.InnerText;

                var directionString = sortColumn.Attributes["direction"]?.InnerText;


                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                // Only DESC in any letter case sorts descending. A missing or other direction,
                // such as "down", sorts ascending.
                var direction = string.Equals(directionString, "DESC", StringComparison.OrdinalIgnoreCase)
                    ? SortOrderDirection.Descending
                    : SortOrderDirection.Ascending;

                return new QueryOrdering()
                {
                    Field = name,
                    Direction = direction
                };
            }).Where(sortColumn => sortColumn != null);
        }

        private static IEnumerable<DisplayColumn> ReadDisplayColumns(XmlNode viewData)
        {
            return ReadChildren(viewData, "displayColumns", displayColumn =>
            {
                var name = displayColumn.Attributes["name"]?.InnerText;

                var widthString = displayColumn.Attributes["width"]?.InnerText;

                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                // A missing or non-numeric width, such as "120px", gives a column with a null
                // width.
                return new DisplayColumn(name, ParseInt(widthString));
            }).Where(displayColumn => displayColumn != null);
        }

        private static IEnumerable<T> ReadChildren<T>(XmlNode viewData, string element, Func<XmlNode, T> itemFunc)
        {
            // Only the first child element with this name is read. If it is absent, the sequence
            // is empty.
            var collection = viewData[element]?.ChildNodes;
            if (collection == null)
            {
                yield break;
            }

            foreach (XmlNode child in collection)
            {
                yield return itemFunc(child);
            }
        }

        private static int? ParseInt(string value)
        {
            int result;

            // Example: "80" gives 80, while "" or "wide" gives null.
            if (string.IsNullOrEmpty(value) || !int.TryParse(value, out result))
            {
                return null;
            }

            return result;
        }

        private ViewData(IQueryOrdering[] sortOrder, DisplayColumn[] displayColumns)
        {
            SortOrder = sortOrder;
            DisplayColumns = displayColumns;
        }
    }
}
