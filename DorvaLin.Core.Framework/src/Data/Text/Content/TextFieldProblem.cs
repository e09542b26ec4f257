/*
 * Reasons text field content cannot be used: configuration, format, read or edit rights, loading,
 * connection, parsing, and server support.
 */
namespace DorvaLin.Core.Framework.Data.Text.Content
{
    public enum TextFieldProblem
    {
        UnsupportedConfiguration,
        UnsupportedFormat,
        NoReadRights,
        NoEditRights,
        FailedLoadingContentFromServer,
        NoConnection,
        FailedParsingContent,
        MissingFormattedContentServerSupport
    }
}
