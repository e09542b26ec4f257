/*
 * Shows a landscape page with a header and a signature pad, and passes the captured signature to a
 * callback when the user applies it. The owner sets the callback with OnApply, and CreateContent
 * then builds the header and the pad. Both controls are kept in fields that ApplyAsync and
 * OnUnload read later. When size restriction is on, the pad sits in a container whose nested
 * layouter caps it at 600 by 350 and centres it. Both header actions end in RequestClose, and
 * OnUnload drops the pad, the callback and the header actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.Container.Layouter;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad
{
    public class SignaturePadPage : CrossPage, ICrossPageWithControlContent
    {
        /// <summary>
        /// Lays out only the first child. The container claims the whole space it is offered, while
        /// the pad gets the smaller of that space and the caps.
        /// </summary>
        public class SignaturePadLayouter : LayouterBase
        {
            private const int MAX_WIDTH = 600;
            private const int MAX_HEIGHT = 350;

            private CrossSize _signaturePadSize;

            public override CrossSize Measure(CrossSizeSpec sizeSpec, CrossSize visibleSize)
            {
                ICrossView singaturePadControl = this.Children.FirstOrDefault();
                // With no child, or with either dimension unspecified, this returns zero size and
                // leaves _signaturePadSize at its previous value.
                if (singaturePadControl == null
                    || sizeSpec.WidthSpec.Unspecified
                    || sizeSpec.HeightSpec.Unspecified)
                    return new CrossSize(0, 0);

                // Example: an offer of 800 by 300 gives a pad of 600 by 300, since only the width
                // exceeds its cap.
                _signaturePadSize = new CrossSize(Math.Min(sizeSpec.WidthSpec.Dimension, MAX_WIDTH), Math.Min(sizeSpec.HeightSpec.Dimension, MAX_HEIGHT));

                CrossSizeSpec signaturePadMeasureSpec = new CrossSizeSpec(
                    CrossDimensionSpec.CreateExact(_signaturePadSize.Width),
                    CrossDimensionSpec.CreateExact(_signaturePadSize.Height)
                );
                singaturePadControl.Measure(signaturePadMeasureSpec);

                // Reports the full offered size rather than the pad size, which leaves room for
                // Layout to centre the pad.
                return new CrossSize(sizeSpec.WidthSpec.Dimension, sizeSpec.HeightSpec.Dimension);
            }

            public override void Layout(CrossRect rect)
            {
                ICrossView signaturePadControl = this.Children.FirstOrDefault();
                // Relies on Measure having stored a size first. If the stored size is empty, the
                // child is not laid out.
                if (signaturePadControl == null
                    || _signaturePadSize.IsEmpty)
                    return;

                // Example: a rect of 800 by 300 with a 600 by 300 pad places the pad at x 100, y
                // 0.
                CrossRect signaturePadRect = new CrossRect(
                    (rect.Width - _signaturePadSize.Width) / 2,
                    (rect.Height - _signaturePadSize.Height) / 2,
                    _signaturePadSize.Width,
                    _signaturePadSize.Height
                );
                signaturePadControl.Layout(signaturePadRect);
            }
        }

        private readonly ICrossSignaturePadControlFactory _crossSignaturePadControlFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        /// <summary>
        /// When true, the pad is wrapped in a SignaturePadLayouter container. Otherwise it fills
        /// the content area directly.
        /// </summary>
        private readonly bool _restrictSignaturePadSize;

        private ICrossHeaderControl _headerControl;
        private ICrossSignaturePadControl _signaturePadControl;
        private Action<CrossSignature> _onApply;

        public override Color? BackgroundColor => Colors.FormRecordBackground;
        public override CrossPreferredDeviceOrientation PreferredOrientation => CrossPreferredDeviceOrientation.LandscapeAny;

        public SignaturePadPage(
            ICrossSignaturePadControlFactory crossSignaturePadControlFactory,
            ICrossControlFactory crossControlFactory, bool restrictSignaturePadSize)
        {
            _crossSignaturePadControlFactory = crossSignaturePadControlFactory;
            _crossControlFactory = crossControlFactory;
            _restrictSignaturePadSize = restrictSignaturePadSize;
        }

        /// <summary>
        /// Returns the page itself so the call can be chained after construction. Calling it again
        /// replaces the earlier callback.
        /// </summary>
        public SignaturePadPage OnApply(Action<CrossSignature> onApply)
        {
            _onApply = onApply;
            return this;
        }

        /// <summary>
        /// As an iterator, it creates the header and pad only when the sequence is enumerated,
        /// header first. Each new enumeration creates fresh controls and overwrites the stored
        /// fields.
        /// </summary>
        public IEnumerable<CrossPageElement> CreateContent()
        {
            yield return new CrossPageElement(CreateHeader(), CrossPageElementSizing.Wrap);

            ICrossControl signaturePadControl = CreateSignaturePad();
            if (_restrictSignaturePadSize)
            {
                ICrossLayoutableContainerControl signaturePadContainerControl = _crossControlFactory.CreateLayoutableContainer();
                signaturePadContainerControl.Layouter = new SignaturePadLayouter();
                signaturePadContainerControl.Children = new[] { signaturePadControl };
                yield return new CrossPageElement(signaturePadContainerControl, CrossPageElementSizing.Fill);
            }
            else
            {
                yield return new CrossPageElement(signaturePadControl, CrossPageElementSizing.Fill);
            }
        }

        private ICrossControl CreateSignaturePad()
        {
            _signaturePadControl = _crossSignaturePadControlFactory.CreateSignatureControl();
            return _signaturePadControl;
        }

        private ICrossControl CreateHeader()
        {
            _headerControl = _crossControlFactory.CreateHeader();
            _headerControl.Title = DorvaLin.Core.Base.Resource.Strings.Strings.DocumentSigningSignaturePadTitle;
            _headerControl.LeftActions = new ICrossHeaderActionItem[]
            {
                new StandardHeaderTextActionItem(DorvaLin.Core.Base.Resource.Strings.Strings.CancelButtonCaption, RequestClose),
            };
            _headerControl.RightActions = new ICrossHeaderActionItem[]
            {
                new StandardHeaderDefaultActionItem(DorvaLin.Core.Base.Resource.Strings.Strings.DocumentSigningApplySignatureButton, () => ApplyAsync().Forget()),
            };
            return _headerControl;
        }

        private async Task ApplyAsync()
        {
            if (_signaturePadControl != null)
            {
                // The signature is read from the pad before RequestClose is called.
                CrossSignature signature = await _signaturePadControl.GetSignatureAsync();

                // The callback is copied to a local first, so it can still run even if closing
                // leads to OnUnload clearing _onApply.
                var onApply = _onApply;
                RequestClose();

                // A null signature still closes the page, but the callback is not invoked.
                if (signature != null && onApply != null)
                    onApply(signature);
            }
        }

        /// <summary>
        /// Setting the header actions to null releases the action items, which hold delegates bound
        /// to this page.
        /// </summary>
        public override void OnUnload()
        {
            _signaturePadControl = null;
            _onApply = null;

            if (_headerControl != null)
            {
                _headerControl.LeftActions = null;
                _headerControl.RightActions = null;
                _headerControl = null;
            }

            base.OnUnload();
        }
    }
}
