/*
 * Declares the base contract that every complex field value implements: copying itself into a
 * target field handler field. An internal sub-interface adds two asynchronous hooks that receive
 * the editing data object around the saving of an editable copy.
 */
using System;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.DSL.Model.Widget.Property;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data.Text.Content;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.Backend;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.ValueType
{
	public interface IComplexValue
	{
		void CopyTo(IFieldHandlerField targetField);
	}

	/// <summary>
	/// Internal, so only this assembly can implement or call these save hooks; both return a Task
	/// that callers await.
	/// </summary>
	interface IComplexValueWithDataObjectEvents : IComplexValue
	{
		Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject);
		Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject);
	}
}
