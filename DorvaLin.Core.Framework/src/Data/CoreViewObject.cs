/*
 * Wraps a view object behind the core-object interfaces. GGUID, kind, name and field reads pass
 * straight through to the wrapped object on every access, while the view data XML is parsed once,
 * on the first read of Data, and then cached. Equality and hashing combine the wrapped object with
 * the object type.
 */
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Views;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    /// A view object.
    /// </summary>
    public class CoreViewObject : ICoreViewObject, ICoreXrmObject
    {
        private readonly IViewObject _wrappedViewObject;
        /// <summary>
        /// Cache for the parsed view data. It stays null until Data is read while the XML field is
        /// non-empty.
        /// </summary>
        private IViewData _data;

        /// <inheritdoc cref="IReferableObject.GGUID" />
        public GUID GGUID
        {
            get
            {
                // A GGUID string that fails to parse yields null instead of throwing.
                return GUID.TryParse(_wrappedViewObject.GGUID, out var guid)
                    ? guid
                    : null;
            }
        }

        /// <inheritdoc cref="ICoreObject.ObjectTypeDefinition" />
        public IObjectTypeDefinition ObjectTypeDefinition { get; }

        /// <inheritdoc cref="ICoreObject.ObjectType" />
        public ObjectType ObjectType => ObjectTypeDefinition?.ObjectType;

        /// <inheritdoc cref="ICoreObject.ObjectTypeName" />
        public ObjectTypeName ObjectTypeName => ObjectType?.Name;

        /// <inheritdoc cref="ICoreViewObject.IsPartial" />
        public bool IsPartial => !_wrappedViewObject
            .ContainsField(FieldNames.ViewObject.ViewData);

        /// <inheritdoc cref="ICoreViewObject.ViewKind" />
        [NotNull]
        public string ViewKind => _wrappedViewObject.ViewKind;

        /// <inheritdoc cref="ICoreViewObject.ViewName" />
        [CanBeNull]
        public string ViewName => _wrappedViewObject
            .GetField<string>(FieldNames.ViewObject.ViewName);

        /// <inheritdoc cref="ICoreViewObject.Data" />
        [CanBeNull]
        public IViewData Data
        {
            get
            {
                if (_data != null) return _data;
                var viewDataXml = _wrappedViewObject.GetField<string>(FieldNames.ViewObject.ViewData);
                // Missing or empty XML returns null without caching, so every later read checks
                // the field again.
                if (string.IsNullOrEmpty(viewDataXml)) return null;
                // Once this is set, later reads return the cached value, so changes to the wrapped
                // XML field are no longer picked up.
                _data = ViewData.FromXml(viewDataXml);
                return _data;
            }
        }

        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        /// <param name="wrappedViewObject">The wrapped DAL view core object.</param>
        /// <param name="objectTypeDefinition">The object type definition to use or <c>null</c> if
        /// no definition is currently available.</param>
        public CoreViewObject([NotNull] IViewObject wrappedViewObject,
            [CanBeNull] IObjectTypeDefinition objectTypeDefinition)
        {
            _wrappedViewObject = wrappedViewObject;
            // The definition may be null, in which case ObjectType and ObjectTypeName are also
            // null.
            ObjectTypeDefinition = objectTypeDefinition;
        }

        /// <inheritdoc cref="IXrmObject.GetField" />
        public T GetField<T>(FieldName fieldName) => _wrappedViewObject.GetField<T>(fieldName);

        protected bool Equals(CoreViewObject other)
        {
            // Only the ObjectType taken from the definition is compared, not the definition
            // itself.
            return Equals(_wrappedViewObject, other._wrappedViewObject) && Equals(ObjectType, other.ObjectType);
        }

        /// <inheritdoc cref="object.Equals(object)"/>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // This is an exact runtime type check, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((CoreViewObject) obj);
        }

        /// <inheritdoc cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            unchecked
            {
                // Null parts contribute 0, and unchecked lets the multiplication wrap on overflow
                // instead of throwing.
                return ((_wrappedViewObject != null ? _wrappedViewObject.GetHashCode() : 0) * 397) ^
                       (ObjectType != null ? ObjectType.GetHashCode() : 0);
            }
        }
    }
}
