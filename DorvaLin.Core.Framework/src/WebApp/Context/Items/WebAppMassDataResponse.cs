/*
 * Builds a lazily evaluated table of many data objects for the web app. It has one row per object
 * and one column per requested field name. Rows and columns are built together the first time
 * either is read. Each row holds serialized field values plus deferred cell and summary objects,
 * which do their own work only when read. Per-field web fields come from IWebAppDataFactory, and a
 * field it returns null for is left out of that row's values and of its cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    internal class WebAppMassDataResponse : IWebAppAutoInteropObject
    {
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;

        private readonly IWebAppDataFactory _webAppDataFactory;

        private readonly IReadOnlyCollection<ICoreDataObject> _coreDataObjects;

        private readonly IObjectTypeDefinition _objectTypeDefinition;

        private readonly IReadOnlyCollection<FieldName> _fieldNames;

        private readonly bool _includeSummary;

        /// <summary>
        /// Holds rows and columns in one Lazy, so reading Rows or Columns builds both once. With
        /// Lazy's default thread-safe mode, concurrent first reads still run CreateData only once.
        /// </summary>
        private readonly Lazy<(WebAppMassDataResponseRow[] Rows, WebAppMassDataResponseColumns Columns)> _dataLazy;

        [WebAppInteropObjectProperty("rows")]
        public WebAppMassDataResponseRow[] Rows => _dataLazy.Value.Rows;

        [WebAppInteropObjectProperty("columns")]
        public WebAppMassDataResponseColumns Columns => _dataLazy.Value.Columns;

        public WebAppMassDataResponse(
            IWebAppFieldValueFormatter webAppFieldValueFormatter,
            IWebAppDataFactory webAppDataFactory,
            IReadOnlyCollection<ICoreDataObject> coreDataObjects,
            IObjectTypeDefinition objectTypeDefinition,
            IReadOnlyCollection<FieldName> fieldNames,
            bool includeSummary)
        {
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _webAppDataFactory = webAppDataFactory;
            _coreDataObjects = coreDataObjects;
            _objectTypeDefinition = objectTypeDefinition;
            _fieldNames = fieldNames;
            _includeSummary = includeSummary;
            _dataLazy = new Lazy<(WebAppMassDataResponseRow[] Rows, WebAppMassDataResponseColumns Columns)>(CreateData);
        }

        /// <summary>
        /// Builds rows before columns, and both are built on the first read of either property.
        /// </summary>
        private (WebAppMassDataResponseRow[] Rows, WebAppMassDataResponseColumns Columns) CreateData()
        {
            return (
                CreateRows(),
                CreateColumns());
        }

        private WebAppMassDataResponseRow[] CreateRows()
        {
            // The row order follows the enumeration order of the object collection, and an empty
            // collection gives an empty array.
            return _coreDataObjects
                .Select<ICoreDataObject, WebAppMassDataResponseRow>(coreDataObject => CreateRow(coreDataObject, _fieldNames))
                .ToArray();
        }

        private WebAppMassDataResponseRow CreateRow(
            ICoreDataObject coreDataObject,
            IReadOnlyCollection<FieldName> fieldNames)
        {
            var row = new WebAppMassDataResponseRow();

            // Each key is the field name, and its value is the serialized web field value. A field
            // name the factory cannot map for this object is skipped, so rows of different objects
            // may carry different keys.
            foreach (var fieldName in fieldNames)
            {
                var webAppField = _webAppDataFactory.CreateBackendField(coreDataObject, fieldName);
                if (webAppField == null)
                    continue;

                row[fieldName] = webAppField.SerializeValue();
            }

            // Written after the field loop, so "cells" replaces any field value stored under the
            // same name. The cells themselves are built only when read.
            row["cells"] = new WebAppMassDataResponseCells(
                _webAppFieldValueFormatter,
                _webAppDataFactory,
                coreDataObject,
                fieldNames);

            // A row carries a "summary" key only when the summary was asked for, and
            // GenerateSummary runs only when Caption or Description is first read.
            if (_includeSummary)
                row["summary"] = new WebAppMassDataResponseSummary(coreDataObject);

            return row;
        }

        /// <summary>
        /// Columns come from the type definition, not from the objects, so they are filled even
        /// when there are no objects. For example, with fields A and B where only A is defined on
        /// the type, the result holds only A.
        /// </summary>
        private WebAppMassDataResponseColumns CreateColumns()
        {
            var columns = new WebAppMassDataResponseColumns();

            foreach (var fieldName in _fieldNames)
            {
                var column = CreateColumn(fieldName);
                if (column == null)
                    continue;

                columns[fieldName] = column;
            }

            return columns;
        }

        private object CreateColumn(FieldName fieldName)
        {
            // Field names the type definition does not know give null, which CreateColumns skips.
            if (!_objectTypeDefinition.Fields.TryGetValue(fieldName, out var fieldDefinition))
                return null;

            return _webAppDataFactory.CreateFieldMetadata(fieldDefinition, _objectTypeDefinition.ObjectType.Name);
        }

        public sealed class WebAppMassDataResponseRow : Dictionary<string, object>
        {
        }

        public sealed class WebAppMassDataResponseColumns : Dictionary<string, object>
        {
        }

        public sealed class WebAppMassDataResponseSummary : IWebAppAutoInteropObject
        {
            /// <summary>
            /// Defers GenerateSummary to the first read of Caption or Description, and runs it at
            /// most once for both.
            /// </summary>
            private readonly Lazy<SummaryValues> _summaryLazy;

            [WebAppInteropObjectProperty("caption")]
            public string Caption => _summaryLazy.Value.Caption;

            [WebAppInteropObjectProperty("description")]
            public string Description => _summaryLazy.Value.Description;

            public WebAppMassDataResponseSummary(ICoreDataObject coreDataObject)
            {
                _summaryLazy = new Lazy<SummaryValues>(coreDataObject.GenerateSummary);
            }
        }

        public sealed class WebAppMassDataResponseCells : IWebAppInteropObjectFromProperty
        {
            private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
            private readonly IWebAppDataFactory _webAppDataFactory;
            private readonly ICoreDataObject _coreDataObject;
            private readonly IReadOnlyCollection<FieldName> _fieldNames;
            /// <summary>
            /// Maps field name to cell. It is built on the first read of InteropObject and then
            /// reused.
            /// </summary>
            private readonly Lazy<IDictionary<string, WebAppMassDataResponseCell>> _callsLazy;

            public object InteropObject => _callsLazy.Value;

            public WebAppMassDataResponseCells(
                IWebAppFieldValueFormatter webAppFieldValueFormatter,
                IWebAppDataFactory webAppDataFactory,
                ICoreDataObject coreDataObject,
                IReadOnlyCollection<FieldName> fieldNames)
            {
                _webAppFieldValueFormatter = webAppFieldValueFormatter;
                _webAppDataFactory = webAppDataFactory;
                _coreDataObject = coreDataObject;
                _fieldNames = fieldNames;
                _callsLazy = new Lazy<IDictionary<string, WebAppMassDataResponseCell>>(CreateCells);
            }

            private IDictionary<string, WebAppMassDataResponseCell> CreateCells()
            {
                var cells = new Dictionary<string, WebAppMassDataResponseCell>();

                foreach (var fieldName in _fieldNames)
                {
                    // Uses the same null check as CreateRow, so a field missing from a row's
                    // values is also missing from its cells.
                    var webAppField = _webAppDataFactory.CreateBackendField(_coreDataObject, fieldName);
                    if (webAppField == null)
                        continue;

                    cells[fieldName] = new WebAppMassDataResponseCell(
                        _webAppFieldValueFormatter,
                        _webAppDataFactory,
                        _coreDataObject.ObjectTypeName,
                        _coreDataObject[fieldName],
                        webAppField);
                }

                return cells;
            }
        }

        public sealed class WebAppMassDataResponseCell : IWebAppAutoInteropObject
        {
            private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
            private readonly IWebAppDataFactory _webAppDataFactory;
            private readonly ObjectTypeName _objectTypeName;
            private readonly ICoreField _coreField;
            private readonly IWebAppField _webAppField;

            /// <summary>
            /// Value, FormattedValue and Metadata are computed again on every read. Only the
            /// injected field objects are held.
            /// </summary>
            [WebAppInteropObjectProperty("value")]
            public JToken Value => _webAppField.SerializeValue();

            [WebAppInteropObjectProperty("formattedValue")]
            public string FormattedValue => _webAppFieldValueFormatter.Format(_coreField, null);

            [WebAppInteropObjectProperty("unit")]
            public JToken Unit => GetUnit();

            [WebAppInteropObjectProperty("metadata")]
            public object Metadata => _webAppDataFactory.CreateFieldMetadata(_coreField.Definition, _objectTypeName);

            public WebAppMassDataResponseCell(
                IWebAppFieldValueFormatter webAppFieldValueFormatter,
                IWebAppDataFactory webAppDataFactory,
                ObjectTypeName objectTypeName,
                ICoreField coreField,
                IWebAppField webAppField)
            {
                _webAppFieldValueFormatter = webAppFieldValueFormatter;
                _webAppDataFactory = webAppDataFactory;
                _objectTypeName = objectTypeName;
                _coreField = coreField;
                _webAppField = webAppField;
            }

            private JToken GetUnit()
            {
                var unit = _webAppField.Unit;

                // A null or empty unit gives the interop Undefined value rather than an empty
                // string, so a unit is only sent when one is set.
                return string.IsNullOrEmpty(unit)
                    ? WebAppInteropValues.Undefined
                    : new JValue(unit);
            }
        }
    }
}
