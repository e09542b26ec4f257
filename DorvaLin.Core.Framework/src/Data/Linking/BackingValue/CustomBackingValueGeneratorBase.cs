using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.Linking.BackingValue
{
    /// <summary>
    /// Does not really add new functionality, but this base class has to be used to apply the
    /// <see cref="CustomBackingValueGeneratorAttribute"/> next to deriving from this base class.
    /// Please apply either to a backing value generator.
    /// </summary>
    public abstract class CustomBackingValueGeneratorBase : BackingValueGeneratorBase
    {
        protected abstract string GenerateValue( ICoreDataObject linkedCoreDataObject,
                                                 IFieldDefinition linkFieldDefinition );

        /// <summary>
        /// Sealed method which just delegates to its abstract pendant, never to be overridden again.
        /// </summary>
        /// <param name="linkedCoreDataObject">The linked CoreDataObject</param>
        /// <param name="linkFieldDefinition">Theoretically available to support field specific backing value generation.
        /// Leave it out since we do not have use cases for it yet and we want to evade unneeded complexity.</param>
        /// <returns>The calculated backing value</returns>
        public sealed override string Generate( ICoreDataObject linkedCoreDataObject,
                                                IFieldDefinition linkFieldDefinition )
        {
            // Sealing Generate means every custom generator enters through this one path, and
            // subclasses cannot bypass it.
            return GenerateValue( linkedCoreDataObject, linkFieldDefinition );
        }
    }
}
