namespace DorvaLin.Core.DSL.ViewModel.Properties
{
    public class AppConstructAssemblyInfo
    {
    }
}
