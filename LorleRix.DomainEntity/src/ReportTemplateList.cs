/*
 * List of ReportTemplate values that Newtonsoft handles as a JSON array.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
	[JsonArray]
	public class ReportTemplateList  : List<ReportTemplate>
    {
	}
}
