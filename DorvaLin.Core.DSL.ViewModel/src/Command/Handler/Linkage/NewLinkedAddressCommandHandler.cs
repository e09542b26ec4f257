using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
	/// <summary>
	/// Logic for executing the command "New linked address"
	/// </summary>
	public abstract class NewLinkedAddressCommandHandler : NewLinkedCommandHandler
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		protected NewLinkedAddressCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IDataObjectRepository dataObjectRepository)
			: base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
		{

		}

		#endregion
	}
}
