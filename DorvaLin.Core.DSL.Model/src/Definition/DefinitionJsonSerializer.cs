/*
 * Reads a named embedded JSON resource from the Definition folder of the cross-product assembly
 * and splits its root object into the sections an apps definition uses.
 */
using System.IO;
using VelreRa.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Interface;
using LorleRix.DomainEntity.Crafty;


namespace DorvaLin.Core.DSL.Model.Definition
{
	public sealed class DefinitionJsonSerializer : IDefinitionJsonSerializer
	{
		private readonly IAssemblyRepository _assemblyRepository;

		public DefinitionJsonSerializer(IAssemblyRepository assemblyRepository)
		{
			_assemblyRepository = assemblyRepository;
		}

		public CraftyAppsJson SerializeJsonDefinition(string definitionFilename)
		{
			using (var reader = new StreamReader(
				_assemblyRepository.CrossProductAssembly.ReadResourceStream(
					"Definition", definitionFilename)))
			using (var jsonTextReader = new JsonTextReader(reader))
			{
				// JObject.Load reads the whole root and throws if it is not an object; both
				// readers are disposed on exit, even on failure.
				var craftyObject = JObject.Load(jsonTextReader, new JsonLoadSettings
				{
					LineInfoHandling = LineInfoHandling.Ignore
				});
				// Each section is cast with as, so a missing key or a value of the wrong JSON kind
				// becomes null instead of throwing.
				return new CraftyAppsJson
				{
					Apps = craftyObject["apps"] as JArray,
					AppNetwork = craftyObject["appNetwork"] as JObject,
					Scripting = craftyObject["scripting"] as JObject,
					Configuration = craftyObject["configuration"] as JObject,
					Customization = craftyObject["customization"] as JObject
				};
			}
		}
	}
}
