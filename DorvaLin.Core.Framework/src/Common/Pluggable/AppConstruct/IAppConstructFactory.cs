/*
 * Creates app constructs typed as TAppConstruct in three ways: from a compile-time implementation
 * type, from a runtime System.Type, or from an implementation type plus one TParam argument. Only
 * the compile-time forms are constrained to implement TAppConstruct; the Type overload carries no
 * such constraint.
 */
namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
    public interface IAppConstructFactory
    {
        TAppConstruct Create<TAppConstruct, TAppConstructImplementation>()
            where TAppConstruct : class
            where TAppConstructImplementation : class, TAppConstruct;

        TAppConstruct Create<TAppConstruct>(System.Type appConstructImplementationType)
            where TAppConstruct : class;

        TAppConstruct Create<TAppConstruct, TAppConstructImplementation, TParam>(TParam parameter)
            where TAppConstruct : class
            where TAppConstructImplementation : class, TAppConstruct;
    }
}
