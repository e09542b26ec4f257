// Replacement of the CRM server for tests and local runs: the program's start (dotnet run --project stubs/CrmServer -- --urls http://127.0.0.1:5080).
namespace CrmServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            CrmServerApp.Create(args).Run();
        }
    }
}
