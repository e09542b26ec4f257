namespace DorvaLin.Core.Framework.Data.Handler {
    /// <summary>
    /// Builds the handler set for one data object; per the remark below, callers may rely on a
    /// non-null result.
    /// </summary>
    internal interface ICoreDataHandlerCollectionFactory {
        /// <remarks>
        ///   The result should never be <code>null</code>.
        /// </remarks>
        ICoreDataHandlerCollection Create(ICoreDataObject coreDataObject);
    }
}
