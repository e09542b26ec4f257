/*
 * Global "Validation" object that lets scripts return a validation outcome: ok yields null,
 * meaning no result object, while warning and error build a result carrying that level and
 * message. The result converts to and from a string dictionary under the keys level and message.
 */
using System.Collections.Generic;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Library
{
	[GlobalScriptObject("Validation")]
	public class ValidationScriptObject : ScriptObjectBase
	{
		[ScriptObjectMethod("ok")]
		public ValidationScriptResult Ok() => null;

		[ScriptObjectMethod("warning")]
		public ValidationScriptResult Warning(string message) => new ValidationScriptResult(ValidationIssueLevel.Warning, message);

		[ScriptObjectMethod("error")]
		public ValidationScriptResult Error(string message) => new ValidationScriptResult(ValidationIssueLevel.Error, message);
	}

	public class ValidationScriptResult : ScriptSerializableObject
	{
		private const string KEY_LEVEL = "level";
		private const string KEY_MESSAGE = "message";

		public ValidationIssueLevel Level { get; private set; }
		public string Message { get; private set; }

		/// <summary>
		/// Leaves Level at its default and Message null until Deserialize sets them.
		/// </summary>
		public ValidationScriptResult()
		{
		}

		public ValidationScriptResult(ValidationIssueLevel level, string message)
		{
			Level = level;
			Message = message;
		}

		protected override void Serialize(IDictionary<string, string> outputValues)
		{
			outputValues[KEY_LEVEL] = Level.ToStringValue();
			outputValues[KEY_MESSAGE] = Message;
		}

		protected override void Deserialize(IDictionary<string, string> inputValues)
		{
			// Missing keys keep the current values, so a dictionary without level leaves Level
			// unchanged.
			if (inputValues.TryGetValue(KEY_LEVEL, out string s))
			{
				Level = s.ToEnumValue<ValidationIssueLevel>();
			}
			if (inputValues.TryGetValue(KEY_MESSAGE, out string message))
			{
				Message = message;
			}
		}
	}
}
