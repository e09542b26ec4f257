/*
 * Builds a reduced dossier data object for an input object whose type has a mixed-list mapping in
 * the session's dossier settings, and returns null when there is no such mapping. The keyword and
 * plus-info templates are parsed once per object type and kept in two session-aware caches, then
 * applied to the object. Sort date and document extension are read directly from the fields the
 * mapping names.
 */
using System;

using VelreRa.Caching;

using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Storage.Common.Dossier;

using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Calculators
{
    public class DossierDataObjectCalculator : IDossierDataObjectCalculator
    {
        private readonly ISession _session;
        /// <summary>
        /// Keyed by object type name, so each type's template is parsed on first use and reused
        /// afterwards.
        /// </summary>
        private readonly SessionAwareKeyValueCache<ObjectTypeName, IDossierSummary> _keywordSummaries;
        private readonly SessionAwareKeyValueCache<ObjectTypeName, IDossierSummary> _plusInfoSummaries;

        public DossierDataObjectCalculator(ISession session, ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _session = session;
            _keywordSummaries = new SessionAwareKeyValueCache<ObjectTypeName, IDossierSummary>(sessionAwareCacheManager);
            _plusInfoSummaries = new SessionAwareKeyValueCache<ObjectTypeName, IDossierSummary>(sessionAwareCacheManager);
        }

        public IDataObject CreateDossierDataObject(IDataObject dataObject)
        {
            // The null-conditional handles a missing Dossier section, and objects of unmapped
            // types get no dossier object.
            if (_session.Settings.Dossier?.MixedListMappings == null || !_session.Settings.Dossier.MixedListMappings.TryGetValue(dataObject.ObjectTypeName, out var mapping))
            {
                return null;
            }

            // These defaults stay when a summary or mapping field is absent, so each output field
            // is always written.
            var keyword = string.Empty;
            var plusInfo = string.Empty;
            DateTime? sortDate = null;
            var documentExtension = string.Empty;

            if (!_keywordSummaries.TryGetValue(dataObject.ObjectTypeName, out var keywordSummary))
            {
                keywordSummary = DossierSummaryParser.Parse(mapping.Keyword);

                _keywordSummaries[dataObject.ObjectTypeName] = keywordSummary;
            }

            // A null parse result leaves the keyword empty.
            if (keywordSummary != null)
            {
                keyword = keywordSummary.GenerateSummary(dataObject);
            }

            if (!_plusInfoSummaries.TryGetValue(dataObject.ObjectTypeName, out var plusInfoSummary))
            {
                plusInfoSummary = DossierSummaryParser.Parse(mapping.PlusInfo);

                _plusInfoSummaries[dataObject.ObjectTypeName] = plusInfoSummary;
            }

            if (plusInfoSummary != null)
            {
                plusInfo = plusInfoSummary.GenerateSummary(dataObject);
            }

            // A blank field name in the mapping skips the lookup and keeps the default.
            if (!string.IsNullOrWhiteSpace(mapping.SortDate))
            {
                sortDate = dataObject.GetField<DateTime?>(mapping.SortDate);
            }

            if (!string.IsNullOrWhiteSpace(mapping.DocumentExtension))
            {
                documentExtension = dataObject.GetField<string>(mapping.DocumentExtension);
            }

            // The result keeps the source's type name and GGUID but carries only these five
            // fields.
            return new DataObject(dataObject.ObjectTypeName)
            {
                Fields =
                {
                    { FieldNames.Gguid, dataObject.GGUID },
                    { FieldNames.Dossier.Keyword, keyword },
                    { FieldNames.Dossier.PlusInfo, plusInfo },
                    { FieldNames.Dossier.SortDate, sortDate },
                    { FieldNames.Dossier.DocExt, documentExtension },
                }
            };
        }
    }
}
