/*
 * Declares one factory method, Create, that hands out a NativeHttpClientHandler.
 */
namespace DorvaLin.CrossApp.Core.Backend.Http.Client
{
    public interface INativeHttpClientHandlerFactory
    {
        NativeHttpClientHandler Create();
    }
}
