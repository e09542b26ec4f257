/*
 * Supplies field metadata as an interop object, built by the data factory from the field
 * definition and the object type's name.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using Data;
	using DSL.Model.Data;
	using Interop;

	public sealed class WebAppFieldMetadataStateItem : IWebAppStateItem, IWebAppInteropObjectFromProperty
	{
		readonly IWebAppDataFactory _webAppDataFactory;

		readonly ObjectType _objectType;

		readonly IFieldDefinition _fieldDefinition;

		/// <summary>
		/// Nothing is cached, so each read calls CreateFieldMetadata again.
		/// </summary>
		public object InteropObject => _webAppDataFactory.CreateFieldMetadata(_fieldDefinition, _objectType.Name);
		
		internal WebAppFieldMetadataStateItem(IWebAppDataFactory webAppDataFactory, ObjectType objectType, IFieldDefinition fieldDefinition)
		{
			_webAppDataFactory = webAppDataFactory;
			_objectType = objectType;
			_fieldDefinition = fieldDefinition;
		}

		public void Unload()
		{
			
		}
	}
}
