using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Definition.Modifier;

namespace DorvaLin.Core.Framework.Definition
{
  /// <summary>
  /// Marks an implementation of <see cref="IDefinitionModifier"/>
  /// </summary>
  public class DefinitionModifierAttribute : AppConstructAttribute
  {
  }
}
