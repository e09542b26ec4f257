/*
 * Adapts an extension contribution to the part holder interface: lifecycle calls go to the
 * contribution, and content calls pass the contribution's Context to the part.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Widget.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts
{
    public class ExtensionPartHolder : IPartHolder
    {
        private readonly IExtensionContribution _extensionContribution;

        public PartViewModel Part { get; }


        /// <summary>
        /// Stores both arguments as given, without null checks.
        /// </summary>
        public ExtensionPartHolder(IExtensionContribution extensionContribution, PartViewModel part)
        {
            this._extensionContribution = extensionContribution;
            this.Part = part;
        }

        public async Task LoadInitialAsync()
        {
            await
                this._extensionContribution.LoadInitialAsync();
        }

        public async Task ApplyContext()
        {
            await
                this._extensionContribution.ApplyContext();
        }

        public async Task ReloadAsync()
        {
            await
                this._extensionContribution.ReloadAsync();
        }

        /// <summary>
        /// Context is read on each call, so the part gets whatever the contribution holds after
        /// earlier loads or applies.
        /// </summary>
        public async Task ContentLoadInitialAsync()
        {
            // ConfigureAwait(false) lets completion resume off the caller's synchronization
            // context, unlike the forwarding calls above.
            await this.Part.ContentLoadInitialAsync(this._extensionContribution.Context)
                .ConfigureAwait(false);
        }

        public async Task ContentApplyContextAsync()
        {
            await this.Part.ContentApplyContextAsync(this._extensionContribution.Context)
                .ConfigureAwait(false);
        }

        public void OnUnload()
        {
        }
    }
}
