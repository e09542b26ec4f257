/*
 * Declares a document file bound to a data object. It exposes the local file, a download state,
 * file metadata, an external-link flag and a state-change event, plus the enum of download states.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Files.Document
{
    /// <summary>
    /// Object form for one Document FileOutput
    /// </summary>
    public interface IDocumentFile
    {
        IDataObject DataObject { get; }
        ICrossPlatformFile File { get; }

        /// <summary>
        /// The only settable member. Its values come from DocumentFileDownloadState, declared
        /// below.
        /// </summary>
        DocumentFileDownloadState DownloadState { get; set; }

        string DownloadedEtag { get; }

        string ExternalLink { get; }

        long? FileSize { get; }

        string FileType { get; }

        bool IsExternalLink { get; }

        bool IsArchiveFile { get; }

        string Type { get; }

        /// <summary>
        /// The handler delegate type is nested in DocumentFile, not declared in this file.
        /// </summary>
        event DocumentFile.DownloadStateChangedEventHandler StateChanged;

        Task DeleteAsync();
           
    }

    public enum DocumentFileDownloadState
    {
        NotDownloaded,
        Downloading,
        Downloaded,
        Failed,
        Uploading
    }
}
