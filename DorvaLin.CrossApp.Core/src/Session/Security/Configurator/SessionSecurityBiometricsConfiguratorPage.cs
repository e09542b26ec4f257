/*
 * Shows a lock icon and a title, then, once the page is displayed, asks the biometrics service to
 * verify the user. If verification succeeds, the page closes with a new BiometricsSessionSecurity
 * as its ISessionSecurity result. If it fails, the page closes with no result. Building the
 * content and starting verification are separate steps: CreateContent only builds controls, and
 * the prompt starts from OnShown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.CrossApp.Core.Services;

namespace DorvaLin.CrossApp.Core.Session.Security.Configurator
{
    public class SessionSecurityBiometricsConfiguratorPage : CrossAppControlPage<ISessionSecurity>
    {
        private readonly ICrossAppControlFactory _crossAppControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IBiometricsService _biometricsService;

        public SessionSecurityBiometricsConfiguratorPage(ICrossAppControlFactory crossAppControlFactory,
                                                         ICrossControlFactory crossControlFactory,
                                                         IBiometricsService biometricsService)
        {
            _crossAppControlFactory = crossAppControlFactory;
            _crossControlFactory = crossControlFactory;
            _biometricsService = biometricsService;
        }

        /// <summary>
        /// The controls are produced lazily, and their order is the display order: a 24-unit spacer
        /// separates the icon from the title.
        /// </summary>
        public override IEnumerable<ICrossControl> CreateContent()
        {
            yield return CreateIcon();
            yield return CreateSpacer(24);
            yield return CreateTitle();
        }

        private ICrossControl CreateIcon()
        {
            var result = _crossAppControlFactory.CreateImage();
            result.Image = CrossImage.FromResource("security_lock_medium");
            return result;
        }

        private ICrossControl CreateTitle()
        {
            var result = _crossAppControlFactory.CreateTitle();
            result.Text = Strings.SecurityConfigurationBiometricsTitle;
            return result;
        }

        /// <summary>
        /// The visible parameter defaults to true, and the only call here passes just the height,
        /// so the spacer is always visible on this page.
        /// </summary>
        private ICrossControl CreateSpacer(int height, bool visible = true)
        {
            var result = _crossControlFactory.CreateSpacer();
            result.Height = new CrossDimension(height);
            result.Visible = visible;
            return result;
        }

        /// <summary>
        /// The verification task is not awaited, so OnShown returns at once. The page closes itself
        /// later, from ConfigureBiometricsAsync, when the prompt completes.
        /// </summary>
        public override void OnShown()
        {
            ConfigureBiometricsAsync().Forget();
        }

        /// <summary>
        /// The prompt reuses the login security title with a configuration-specific request text.
        /// Only a true result yields a security object; every other outcome ends in a plain
        /// RequestClose.
        /// </summary>
        private async Task ConfigureBiometricsAsync()
        {
            if (await _biometricsService.VerifyAsync(Strings.LoginFragmentSecurityTitle,
                                                     Strings.SecurityConfigurationBiometricsRequestText))
            {
                RequestCloseWithResult(new BiometricsSessionSecurity());
            }
            else
            {
                RequestClose();
            }
        }
    }
}
