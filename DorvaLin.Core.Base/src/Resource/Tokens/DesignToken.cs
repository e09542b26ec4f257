/*
 * Holds an immutable name/value string pair set once by the constructor.
 */
namespace DorvaLin.Core.Base.Resource.Tokens
{
	public class DesignToken
	{
		public string Name { get; }

		public string Value { get; }

		public DesignToken(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}
	}
}
