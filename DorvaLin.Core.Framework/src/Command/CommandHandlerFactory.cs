/*
 * Builds command handlers for command definitions looked up by id or passed in directly. Building
 * one takes three steps: resolve the handler type (a direct id registration, otherwise the handler
 * of a delegate command), create the handler through the app construct factory, then fill a
 * parameters object from the definition and hand it to the handler. Each handler type's parameters
 * type, and each parameters type's attributed properties, is found through reflection once and
 * cached per factory instance. Every failure step returns null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelreRa.Extensions;
using VelreRa.Logging;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Command.Property;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Command
{
	public class CommandHandlerFactory : ICommandHandlerFactory
	{
		/// <summary>
		/// Shared by all factory instances; used only to report property assignment failures while
		/// filling parameters.
		/// </summary>
		private static readonly ILogger Logger = LogManager.Get<CommandHandlerFactory>();

		private readonly IAppConstructTypeResolver _appConstructTypeResolver;
		private readonly IAppConstructFactory _appConstructFactory;
		private readonly ICommandDefinitionRepository _commandDefinitionRepository;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IQueryLoader _queryLoader;

		/// <summary>
		/// Maps a concrete parameters type to its properties keyed by CommandParameterAttribute
		/// name, built on first use by FillCommandParameter.
		/// </summary>
		private readonly IDictionary<Type, IDictionary<string, PropertyInfo>> _commandParameterTypeInfos =
			new Dictionary<Type, IDictionary<string, PropertyInfo>>();

		/// <summary>
		/// Maps a concrete handler type to its parameters type; a null result is cached as well, so
		/// handlers without a typed parameters base are not walked again.
		/// </summary>
		private readonly IDictionary<Type, Type> _parameterTypeCache = new Dictionary<Type, Type>();

		public CommandHandlerFactory(IAppConstructTypeResolver appConstructTypeResolver,
			IAppConstructFactory appConstructFactory,
			ICommandDefinitionRepository commandDefinitionRepository,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IQueryLoader queryLoader)
		{
			_appConstructTypeResolver = appConstructTypeResolver;
			_appConstructFactory = appConstructFactory;
			_commandDefinitionRepository = commandDefinitionRepository;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_queryLoader = queryLoader;
		}

		#region ICommandHandlerFactory implementation

		public ICommandHandler Create(string commandId, ICommandExecutionContext executionContext)
		{
			// An unknown id yields null instead of an exception.
			if (!_commandDefinitionRepository.TryGetCommandDefinition(commandId, out var commandDefinition))
			{
				return null;
			}

			return Create(commandDefinition, executionContext);
		}

		public ICommandHandler Create<TCommandParameters>(string commandId,
			ICommandExecutionContext executionContext,
			CommandParametersOverride<TCommandParameters> parametersOverride)
			where TCommandParameters : CommandParameters
		{
			if (!_commandDefinitionRepository.TryGetCommandDefinition(commandId, out var commandDefinition))
			{
				return null;
			}

			return Create(commandDefinition, executionContext, parametersOverride);
		}

		public ICommandHandler Create(CommandDefinition commandDefinition, ICommandExecutionContext executionContext)
		{
			return Create(commandDefinition, executionContext, parametersOverrideAction: null);
		}

		public ICommandHandler Create<TCommandParameters>(CommandDefinition commandDefinition,
			ICommandExecutionContext executionContext,
			CommandParametersOverride<TCommandParameters> parametersOverride)
			where TCommandParameters : CommandParameters
		{
			// The typed override is wrapped as an untyped action; it only runs when the parameters
			// built for the handler are actually a TCommandParameters, so a mismatched type
			// argument silently skips the override.
			return Create(commandDefinition, executionContext, parameters =>
			{
				if (parametersOverride != null
					&& parameters is TCommandParameters overrideTypedParameters)
				{
					parametersOverride(overrideTypedParameters);
				}
			});
		}

		#endregion

		private ICommandHandler Create(CommandDefinition commandDefinition,
			ICommandExecutionContext executionContext,
			Action<CommandParameters> parametersOverrideAction)
		{
			// A null handler type means the command neither has a registered handler nor delegates
			// to a command that has one.
			Type handlerType = ResolveHandlerType(commandDefinition);
			if (handlerType == null)
			{
				return null;
			}

			return ConstructHandler(commandDefinition, handlerType, executionContext, parametersOverrideAction);
		}

		private Type ResolveHandlerType(CommandDefinition commandDefinition)
		{
			if (string.IsNullOrEmpty(commandDefinition?.Id))
			{
				return null;
			}

			// A handler registered directly for this id takes precedence over any delegation.
			if (_appConstructTypeResolver.TryGetAppConstructTypeWithId<HandlerForCommandAttribute>(
				commandDefinition.Id,
				out var handlerType))
			{
				return handlerType;
			}

			if (IsDelegatingCommand(commandDefinition))
			{
				// Resolution recurses along the delegate chain, so A delegating to B delegating to
				// C finds C's handler. The handler still receives A's definition and parameters.
				return ResolveDelegatedHandlerType(commandDefinition);
			}

			return null;
		}

		private bool IsDelegatingCommand(CommandDefinition commandDefinition)
		{
			var delegatedCommandId = commandDefinition.Delegate;
			// HasCustomOverride is a nullable flag. When it is null, only a delegate equal to the
			// literal id here counts as overridden. For example, Delegate "x" with no flag
			// delegates, while any delegate with the flag set to true does not.
			return !string.IsNullOrEmpty(delegatedCommandId) &&
			       !(commandDefinition.HasCustomOverride ?? delegatedCommandId.Equals("smartdesign.base.new"));
		}

		private Type ResolveDelegatedHandlerType(CommandDefinition commandDefinition)
		{
			if (_commandDefinitionRepository.TryGetCommandDefinition(commandDefinition.Delegate,
				out var delegatedCommandDefinition))
			{
				return ResolveHandlerType(delegatedCommandDefinition);
			}

			return null;
		}

		private ICommandHandler ConstructHandler(CommandDefinition commandDefinition, Type handlerType,
			ICommandExecutionContext executionContext, Action<CommandParameters> parametersOverrideAction)
		{
			var handler = _appConstructFactory.Create<CommandHandler>(handlerType);
			if (handler == null)
			{
				return null;
			}

			// The definition is assigned before SetState, so the handler already sees it while its
			// state is being set.
			handler.Definition = commandDefinition;

			// Parameters may come back null. A handler derived from CommandHandler of T then
			// replaces them with its CreateDefaultParameters result inside SetState.
			var parameters = ResolveParameters(handler, commandDefinition, parametersOverrideAction);
			handler.SetState(executionContext, parameters);
			return handler;
		}

		private CommandParameters ResolveParameters(CommandHandler handler,
			CommandDefinition commandDefinition, Action<CommandParameters> parametersOverrideAction)
		{
			var parametersType = GetParameterType(handler);
			if (parametersType == null)
			{
				// Handlers that do not derive from the generic CommandHandler receive no
				// parameters object.
				return null;
			}

			var parameters = CreateParameters(parametersType, commandDefinition?.Parameters);

			if (parameters != null
				&& parametersOverrideAction != null)
			{
				// The override runs after the values from the definition are filled in, so any
				// value it sets wins over the definition.
				parametersOverrideAction(parameters);
			}

			return parameters;
		}

		private Type GetParameterType(CommandHandler handler)
		{
			var type = handler.GetType();

			if (_parameterTypeCache.TryGetValue(type, out var result))
			{
				return result;
			}

			// The handler's runtime type is used, so a subclass of a typed handler still resolves
			// its ancestor's parameters type.
			result = ResolveParameterType(type.GetTypeInfo());
			_parameterTypeCache[type] = result;
			return result;
		}

		private Type ResolveParameterType(TypeInfo handlerTypeInfo)
		{
			if (handlerTypeInfo == null)
			{
				return null;
			}

			// The walk stops at the non-generic base CommandHandler. For example, Foo : Bar with
			// Bar : CommandHandler<P> resolves Foo, then Bar, then CommandHandler<P>, giving P.
			if (handlerTypeInfo == typeof(CommandHandler).GetTypeInfo())
			{
				return null;
			}

			if (handlerTypeInfo.IsGenericType &&
			    handlerTypeInfo.GetGenericTypeDefinition() == typeof(CommandHandler<>))
			{
				return handlerTypeInfo.GenericTypeArguments.FirstOrDefault();
			}

			return ResolveParameterType(handlerTypeInfo.BaseType?.GetTypeInfo());
		}

		private CommandParameters CreateParameters(Type commandParametersType,
			CommandParametersDefinition commandParametersDefinition)
		{
			try
			{
				// Any exception while constructing or filling turns into a null result. Examples
				// are a parameters type without a public parameterless constructor, or an abstract
				// one.
				var commandParameters = Activator.CreateInstance(commandParametersType) as CommandParameters;
				FillCommandParameter(commandParameters, commandParametersDefinition);
				return commandParameters;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private void FillCommandParameter<TCommandParameter>(TCommandParameter commandParameter,
			CommandParametersDefinition parametersDefinition)
		{
			// With no parameter values there is nothing to assign, and the freshly constructed
			// defaults are kept.
			if (parametersDefinition == null
				|| parametersDefinition.IsEmpty)
			{
				return;
			}

			var type = commandParameter.GetType();
			if (!_commandParameterTypeInfos.ContainsKey(type))
			{
				_commandParameterTypeInfos[type] =
					GetCommandParameterPropertyInfos(type);
			}

			var propertyInfoDictionary = _commandParameterTypeInfos[type];
			foreach (var parameterName in parametersDefinition.Names)
			{
				// Names in the definition with no matching attributed property are ignored.
				if (!propertyInfoDictionary.ContainsKey(parameterName))
				{
					continue;
				}

				var propertyInfo = propertyInfoDictionary[parameterName];
				var value = GetParameterValue(propertyInfo, parametersDefinition, parameterName);
				try
				{
					// A failed assignment, such as a value whose type does not fit the property,
					// is only logged. The remaining parameters are still assigned.
					propertyInfo.SetValue(commandParameter, value);
				}
				catch (Exception exc)
				{
					Logger.Error(
						$"Failed converting command parameter {parameterName} with value {value}.",
						exc);
				}
			}
		}

		private object GetParameterValue(PropertyInfo propertyInfo, CommandParametersDefinition parametersDefinition,
			string parameterName)
		{
			// ObjectType properties are resolved by name through the object type repository, not
			// from the raw stored value.
			if (propertyInfo.PropertyType == typeof(ObjectType))
			{
				return parametersDefinition.GetObjectTypeValue(_objectTypeDefinitionRepository, parameterName);
			}

			var value = parametersDefinition.GetValue(parameterName);

			if (propertyInfo.PropertyType == typeof(CommandParameterQueryProperty))
			{
				return CreateQueryCommandParameter(value);
			}

			if (propertyInfo.PropertyType == typeof(ScriptCollectionProperty))
			{
				return CreateScriptCollectionCommandParameter(value);
			}

			// A string gives true only for "true" in any casing, so "TRUE" gives true and "yes"
			// gives false. Other value kinds fall through unchanged.
			if (propertyInfo.PropertyType == typeof(bool))
			{
				switch (value)
				{
					case string stringValue:
						return string.Equals(stringValue, "true", StringComparison.OrdinalIgnoreCase);
					case bool boolValue:
						return boolValue;
				}
			}

			// Enum properties accept the enum value's name as a string. Non-string values fall
			// through as they are.
			if (propertyInfo.PropertyType.GetTypeInfo().IsEnum
				&& value is string strValue)
			{
				return strValue.ToEnumValue(propertyInfo.PropertyType);
			}

			return value;
		}

		private CommandParameterQueryProperty CreateQueryCommandParameter(object parameter)
		{
			// Expects an object with optional "title", "whereClause" (object) and "orderBy"
			// (array) members.
			if (!(parameter is JObject queryParameters))
			{
				return null;
			}

			var title = queryParameters.Value<string>("title");

			IQueryFilter queryFilter = null;
			var whereClause = queryParameters.Value<JObject>("whereClause");
			if (whereClause != null)
			{
				queryFilter = _queryLoader.LoadFilter(whereClause);
			}

			IEnumerable<IQueryOrdering> queryOrdering = null;
			var orderBy = queryParameters.Value<JArray>("orderBy");
			if (orderBy != null)
			{
				queryOrdering = _queryLoader.LoadOrderBy(orderBy);
			}

			// An object lacking all three members yields no query property at all, rather than an
			// empty one.
			if (string.IsNullOrEmpty(title) && queryFilter == null && queryOrdering == null)
			{
				return null;
			}

			return new CommandParameterQueryProperty(title, queryFilter, queryOrdering);
		}

		private ScriptCollectionProperty CreateScriptCollectionCommandParameter(object parameter)
		{
			if (!(parameter is JArray scriptArray))
			{
				return null;
			}

			// Array elements that are not JSON objects are dropped. An empty array still yields an
			// empty collection, not null.
			var scripts = scriptArray.OfType<JObject>()
				.Select(jObject => new ScriptProperty(jObject))
				.ToArray();
			return new ScriptCollectionProperty(scripts);
		}

		private IDictionary<string, PropertyInfo> GetCommandParameterPropertyInfos(Type type)
		{
			var propertyInfos = type.GetRuntimeProperties();

			Dictionary<string, PropertyInfo> dictionary = new Dictionary<string, PropertyInfo>();
			foreach (var propertyInfo in propertyInfos)
			{
				var commandParameterAttribute = propertyInfo.GetCustomAttribute<CommandParameterAttribute>();
				if (commandParameterAttribute != null)
				{
					// Only attributed properties are mapped. If two properties share a name, the
					// later one enumerated wins.
					dictionary[commandParameterAttribute.Name] = propertyInfo;
				}
			}

			return dictionary;
		}
	}
}
