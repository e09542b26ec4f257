/*
 * Internal field with an Initialize step, as returned by ICoreDataObjectPartFactory.CreateField.
 */
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.Framework.Data
{
	internal interface IInitializingCoreField : ICoreField
	{
		void Initialize();
	}
}
