/*
 * Supplies two fixed login presets, built once when the repository is constructed.
 */
using VelreRa.Http;
using DorvaLin.Core.DSL.ViewModel.Login;
using DorvaLin.Core.DSL.ViewModel.Login.Information;

namespace DorvaLin.Core.CrossApplication.PIA.Login
{
    internal class PIALoginInformationrepository : LoginInformationRepositoryBase
    {
        public override ILoginInformation Demo { get; } = new LoginInformation("Jane Sample", "",
            "login.demo-crm.example", "sandbox124", PortConstant.Https, true);

        /// <summary>
        /// Shares Demo's host, HTTPS port and final flag but leaves the other three strings empty.
        /// </summary>
        public override ILoginInformation FirstTime { get; } = new LoginInformation("", "", "login.demo-crm.example", "",
            PortConstant.Https, true);
    }
}
