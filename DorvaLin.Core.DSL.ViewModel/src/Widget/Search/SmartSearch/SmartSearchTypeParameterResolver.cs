/*
 * Turns a short typed abbreviation into an object type for smart search, using abbreviation tables
 * chosen by the application's current language. The public method reads the current language from
 * the injected application state on every call. It then picks that language's table from a
 * per-instance map and looks up the upper-cased abbreviation. The map holds references to static
 * tables, so every instance shares the same entries. A miss at either stage returns false with a
 * null result.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Setting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch {

	/// <summary>
	/// Holds no mutable state of its own and does not cache the language, so each lookup uses
	/// whatever language value the application state holds at call time.
	/// </summary>
	public class SmartSearchTypeParameterResolver : ISmartSearchTypeParameterResolver {

		/// <summary>
		/// The application state is only queried inside TryResolveTypeParameter, so it must be set
		/// by the time the first lookup runs.
		/// </summary>
		public SmartSearchTypeParameterResolver(IApplicationStates applicationStates) {
			_applicationStates = applicationStates;
		}

		/// <summary>
		/// Only whole keys match: with language "de", "vo" becomes "VO" and resolves to Task, while
		/// with "en" the same input resolves to Receipt; "te" finds Appointment in German but
		/// nothing in English, where the nearest key is "TEL".
		/// </summary>
		public bool TryResolveTypeParameter(string parameter, out ObjectTypeName objectTypeName) {
			// Cleared up front so the out value is null on the early return for an unknown
			// language; on a key miss the later TryGetValue sets it to null as well.
			objectTypeName = null;
			// Language codes are compared case-sensitively by the default comparer, so the value
			// must match a key exactly, e.g. "de" and not "DE"; a null value would make
			// TryGetValue throw ArgumentNullException.
			var baseLanguage = _applicationStates.Language.Value;
			// A language code with no entry in the map ends the lookup with false before the
			// parameter is even inspected.
			if (!_parameters.TryGetValue(baseLanguage, out var languageTypeParameters))
				return false;

			// Emptiness is checked before ToUpperInvariant, so a null parameter returns false
			// instead of throwing. Invariant upper-casing makes the input case-insensitive
			// whatever the current culture, and it also matches accented keys, e.g. "ük" becomes
			// "ÜK". No trimming is done, so " ad" does not resolve.
			return !string.IsNullOrEmpty(parameter) &&
				   languageTypeParameters.TryGetValue(parameter.ToUpperInvariant(), out objectTypeName);
		}

		/// <summary>
		/// Source of the current language, read afresh on every lookup.
		/// </summary>
		private readonly IApplicationStates _applicationStates;
		/// <summary>
		/// Maps language codes to abbreviation tables. As an instance field, its initializer runs
		/// after all the static tables below are built. If it were made static and declared above
		/// them, it would capture null references, because static initializers run in textual
		/// order. The inner dictionaries are shared references, so a change to one would affect
		/// every instance and every language that points at it.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, ObjectTypeName>> _parameters = new Dictionary<string, Dictionary<string, ObjectTypeName>>
		{
			{"de", GermanParameters},
			{"en", EnglishParameters},
			{"es", SpanishParameters},
			{"fr", FrenchParameters},
			{"it", ItalianParameters},
			{"nl", GermanParameters},
			{"ro", RomanianParameters},
			{"tr", TurkishParameters},
			{"cs", CzechParameters},
			{"hu", HungarianParameters},
			{"pt", PortugueseParameters},
			{"pl", PolishParameters}
		};

		#region Parameters

		/// <summary>
		/// Keys must be upper case, because lookups upper-case the input and the dictionary
		/// compares ordinally; a lower-case key added here would never match. Keys must also be
		/// unique within a table, or the collection initializer throws ArgumentException and the
		/// type fails to initialize.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> GermanParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"TE", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"AU", ObjectTypeNames.Todo},
			{"UR", ObjectTypeNames.Holiday},
			{"VO", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"VC", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"BE", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"VE", ObjectTypeNames.EmailDistributionList},
			{"BER", ObjectTypeNames.Report},
			{"KA", ObjectTypeNames.Campaign},
			{"KO", ObjectTypeNames.Lead},
			{"FL", ObjectTypeNames.ExternalCost},
			{"PE", ObjectTypeNames.ProductUsage},
			{"RP", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"SV", ObjectTypeNames.ServiceAgreement},
			{"SP", ObjectTypeNames.Expenses},
			{"ZI", ObjectTypeNames.Target},
			{"ZE", ObjectTypeNames.TimeRecord},
			{"POS", ObjectTypeNames.Tranche},
			{"FB", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// One abbreviation can mean different types in different tables: "VO" is Receipt here but
		/// Task in the German table, and "IT" is Tranche here while the Italian table has no such
		/// key.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> EnglishParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"AP", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"TA", ObjectTypeNames.Todo},
			{"HO", ObjectTypeNames.Holiday},
			{"JO", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"OP", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"VO", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"DI", ObjectTypeNames.EmailDistributionList},
			{"REP", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"LE", ObjectTypeNames.Lead},
			{"ES", ObjectTypeNames.ExternalCost},
			{"PU", ObjectTypeNames.ProductUsage},
			{"RP", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"SA", ObjectTypeNames.ServiceAgreement},
			{"EX", ObjectTypeNames.Expenses},
			{"GO", ObjectTypeNames.Target},
			{"TR", ObjectTypeNames.TimeRecord},
			{"IT", ObjectTypeNames.Tranche},
			{"QE", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// Matching is on the whole key and never on a prefix, so "DI" and "DIO" are separate
		/// entries here, resolving to EmailDistributionList and Opportunity.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> SpanishParameters = new Dictionary<string, ObjectTypeName>
		{
			{"DIR", ObjectTypeNames.Address},
			{"CIT", ObjectTypeNames.Appointment},
			{"DOC", ObjectTypeNames.Document},
			{"PY", ObjectTypeNames.Project},
			{"TAR", ObjectTypeNames.Todo},
			{"VAC", ObjectTypeNames.Holiday},
			{"PC", ObjectTypeNames.Task},
			{"LT", ObjectTypeNames.PhoneCall},
			{"DIO", ObjectTypeNames.Opportunity},
			{"PF", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"COM", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"DI", ObjectTypeNames.EmailDistributionList},
			{"IN", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"LD", ObjectTypeNames.Lead},
			{"SE", ObjectTypeNames.ExternalCost},
			{"UP", ObjectTypeNames.ProductUsage},
			{"PRE", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"CS", ObjectTypeNames.ServiceAgreement},
			{"GA", ObjectTypeNames.Expenses},
			{"ME", ObjectTypeNames.Target},
			{"CHT", ObjectTypeNames.TimeRecord},
			{"ART", ObjectTypeNames.Tranche},
			{"CUE", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// The key "QUEST." includes its trailing dot, so the user must type the dot; "quest" alone
		/// resolves to nothing here.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> FrenchParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"RDV", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"TA", ObjectTypeNames.Todo},
			{"CO", ObjectTypeNames.Holiday},
			{"EVT", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"PV", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"DC", ObjectTypeNames.Receipt},
			{"CE", ObjectTypeNames.EMail},
			{"DI", ObjectTypeNames.EmailDistributionList},
			{"BER", ObjectTypeNames.Report},
			{"CAMP", ObjectTypeNames.Campaign},
			{"PE", ObjectTypeNames.ExternalCost},
			{"UP", ObjectTypeNames.ProductUsage},
			{"RI", ObjectTypeNames.Risk},
			{"CS", ObjectTypeNames.ServiceAgreement},
			{"DEP", ObjectTypeNames.Expenses},
			{"BUT", ObjectTypeNames.Target},
			{"ST", ObjectTypeNames.TimeRecord},
			{"POS", ObjectTypeNames.Tranche},
			{"QUEST.", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// "IN" resolves to Address here, whereas the Spanish table maps it to Report. "DE" is only
		/// an abbreviation key for Target and is unrelated to the language code "de".
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> ItalianParameters = new Dictionary<string, ObjectTypeName>
		{
			{"IN", ObjectTypeNames.Address},
			{"AP", ObjectTypeNames.Appointment},
			{"GIO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"AT", ObjectTypeNames.Todo},
			{"FE", ObjectTypeNames.Holiday},
			{"PC", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"OV", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"DC", ObjectTypeNames.Receipt},
			{"PE", ObjectTypeNames.EMail},
			{"LD", ObjectTypeNames.EmailDistributionList},
			{"BER", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"SC", ObjectTypeNames.Lead},
			{"IP", ObjectTypeNames.ProductUsage},
			{"RI", ObjectTypeNames.Risk},
			{"CO", ObjectTypeNames.ServiceAgreement},
			{"SP", ObjectTypeNames.Expenses},
			{"DE", ObjectTypeNames.Target},
			{"RT", ObjectTypeNames.TimeRecord},
			{"POS", ObjectTypeNames.Tranche},
			{"QUE", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// Many keys match the German table, but this is a separate dictionary: here "JO" is
		/// Document, "CA" Campaign and "LE" Lead, where the German table uses "DO", "KA" and "KO".
		/// Editing one table leaves the other unchanged.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> RomanianParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"TE", ObjectTypeNames.Appointment},
			{"JO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"AU", ObjectTypeNames.Todo},
			{"UR", ObjectTypeNames.Holiday},
			{"VO", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"VC", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"BE", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"VE", ObjectTypeNames.EmailDistributionList},
			{"BER", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"LE", ObjectTypeNames.Lead},
			{"FL", ObjectTypeNames.ExternalCost},
			{"PE", ObjectTypeNames.ProductUsage},
			{"RP", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"SV", ObjectTypeNames.ServiceAgreement},
			{"SP", ObjectTypeNames.Expenses},
			{"ZI", ObjectTypeNames.Target},
			{"ZE", ObjectTypeNames.TimeRecord},
			{"POS", ObjectTypeNames.Tranche},
			{"FB", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// Because the input is upper-cased with the invariant culture, the Turkish dotted and
		/// dotless i rules do not apply. So "git" becomes "GIT" and matches Target even when the
		/// current culture is Turkish.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> TurkishParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"AP", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"TA", ObjectTypeNames.Todo},
			{"HO", ObjectTypeNames.Holiday},
			{"JO", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"OP", ObjectTypeNames.Opportunity},
			{"AG", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"VO", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"DI", ObjectTypeNames.EmailDistributionList},
			{"RAP", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"LE", ObjectTypeNames.Lead},
			{"HH", ObjectTypeNames.ExternalCost},
			{"ÜK", ObjectTypeNames.ProductUsage},
			{"RP", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"SA", ObjectTypeNames.ServiceAgreement},
			{"EX", ObjectTypeNames.Expenses},
			{"GIT", ObjectTypeNames.Target},
			{"TR", ObjectTypeNames.TimeRecord},
			{"IT", ObjectTypeNames.Tranche},
			{"SL", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// Common types use three-letter keys here, such as "PRJ" for Project and "PRO" for
		/// Product, so "PR" alone resolves to nothing in this table.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> CzechParameters = new Dictionary<string, ObjectTypeName>
		{
			{"ADR", ObjectTypeNames.Address},
			{"SCH", ObjectTypeNames.Appointment},
			{"DOC", ObjectTypeNames.Document},
			{"PRJ", ObjectTypeNames.Project},
			{"UKL", ObjectTypeNames.Todo},
			{"DOV", ObjectTypeNames.Holiday},
			{"UDA", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"OPR", ObjectTypeNames.Opportunity},
			{"PRO", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"DKL", ObjectTypeNames.Receipt},
			{"EML", ObjectTypeNames.EMail},
			{"DSE", ObjectTypeNames.EmailDistributionList},
			{"REP", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"LE", ObjectTypeNames.Lead},
			{"ES", ObjectTypeNames.ExternalCost},
			{"PU", ObjectTypeNames.ProductUsage},
			{"RP", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"SA", ObjectTypeNames.ServiceAgreement},
			{"EX", ObjectTypeNames.Expenses},
			{"GO", ObjectTypeNames.Target},
			{"TR", ObjectTypeNames.TimeRecord},
			{"IT", ObjectTypeNames.Tranche},
			{"DT", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// Accents separate keys here: "TE" resolves to Appointment while "TÉ" resolves to Tranche.
		/// Input "té" reaches Tranche through invariant upper-casing.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> HungarianParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"TE", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"AU", ObjectTypeNames.Todo},
			{"UR", ObjectTypeNames.Holiday},
			{"VO", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"VC", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"PG", ObjectTypeNames.ProductGroup},
			{"BE", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"VE", ObjectTypeNames.EmailDistributionList},
			{"REP", ObjectTypeNames.Report},
			{"CA", ObjectTypeNames.Campaign},
			{"LE", ObjectTypeNames.Lead},
			{"ES", ObjectTypeNames.ExternalCost},
			{"PU", ObjectTypeNames.ProductUsage},
			{"RP", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"SA", ObjectTypeNames.ServiceAgreement},
			{"EX", ObjectTypeNames.Expenses},
			{"GO", ObjectTypeNames.Target},
			{"IJ", ObjectTypeNames.TimeRecord},
			{"TÉ", ObjectTypeNames.Tranche},
			{"FB", ObjectTypeNames.Questionnaire}
		};

		/// <summary>
		/// "fé" upper-cases to "FÉ" and resolves to Holiday, while "FE" without the accent matches
		/// nothing here. Only the types listed in this table can be resolved while Portuguese is
		/// active.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> PortugueseParameters = new Dictionary<string, ObjectTypeName>
		{
			{"EN", ObjectTypeNames.Address},
			{"AG", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"TA", ObjectTypeNames.Todo},
			{"FÉ", ObjectTypeNames.Holiday},
			{"TR", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"OP", ObjectTypeNames.Opportunity},
			{"DH", ObjectTypeNames.Product}
		};

		/// <summary>
		/// This table uses "GP" for ProductGroup, where most other tables use "PG". "SP" means
		/// Appointment here, but in the German table it means Expenses.
		/// </summary>
		private static readonly Dictionary<string, ObjectTypeName> PolishParameters = new Dictionary<string, ObjectTypeName>
		{
			{"AD", ObjectTypeNames.Address},
			{"SP", ObjectTypeNames.Appointment},
			{"DO", ObjectTypeNames.Document},
			{"PR", ObjectTypeNames.Project},
			{"ZA", ObjectTypeNames.Todo},
			{"UR", ObjectTypeNames.Holiday},
			{"ZL", ObjectTypeNames.Task},
			{"TEL", ObjectTypeNames.PhoneCall},
			{"SZA", ObjectTypeNames.Opportunity},
			{"PD", ObjectTypeNames.Product},
			{"GP", ObjectTypeNames.ProductGroup},
			{"RA", ObjectTypeNames.Receipt},
			{"EM", ObjectTypeNames.EMail},
			{"DY", ObjectTypeNames.EmailDistributionList},
			{"RAP", ObjectTypeNames.Report},
			{"KA", ObjectTypeNames.Campaign},
			{"LE", ObjectTypeNames.Lead},
			{"UZ", ObjectTypeNames.ExternalCost},
			{"UP", ObjectTypeNames.ProductUsage},
			{"PZ", ObjectTypeNames.ResourcePlan},
			{"RI", ObjectTypeNames.Risk},
			{"US", ObjectTypeNames.ServiceAgreement},
			{"WY", ObjectTypeNames.Expenses},
			{"CE", ObjectTypeNames.Target},
			{"RC", ObjectTypeNames.TimeRecord},
			{"EL", ObjectTypeNames.Tranche},
			{"FO", ObjectTypeNames.Questionnaire}
		};
		#endregion
	}
}
