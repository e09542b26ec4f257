/*
 * Immutable descriptors for a typed message and a captioned section. The two shared instances
 * cover the no-message case and the offline case, which uses a localized text saying an internet
 * connection is required.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    using DorvaLin.Core.Base.Resource.Strings;

    public class MassDataMessage
    {
        /// <summary>
        /// Shared instance with message type None, meaning no message is to be shown.
        /// </summary>
        public static readonly MassDataMessage None = new MassDataMessage(MassDataMessageType.None, "");

        public static readonly MassDataMessage OfflineNotSupported =
            new MassDataMessage(MassDataMessageType.Plain, Strings.ErrorMessageRequireInternetConnection);

        public string Text { get; }

        public MassDataMessageType MessageType { get; }

        public MassDataMessage(MassDataMessageType type, string text)
        {
            MessageType = type;
            Text = text;
        }
    }

    public class MassDataSection
    {
        public string Caption { get; }

        public MassDataSection(string caption)
        {
            Caption = caption;
        }
    }
}
