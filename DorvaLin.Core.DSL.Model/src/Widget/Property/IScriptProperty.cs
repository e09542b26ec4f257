/*
 * Exposes a script's source text, its inputs and its imported names, all read-only.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
	public interface IScriptProperty
	{
		string Source { get;  }

		ScriptInputsProperty Inputs { get; }

		IReadOnlyCollection<string> Imports { get; }
	}
}
