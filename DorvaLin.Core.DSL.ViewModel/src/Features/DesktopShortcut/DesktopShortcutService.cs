/*
 * Builds a JSON configuration of desktop shortcuts from a fixed list of candidate in-apps and
 * writes it, with one PNG icon per in-app, into the desktop shortcuts folder.
 * UpdateConfigurationAsync first reduces the inputs that shape the output to a tag string and
 * compares it with the tag kept in application states. Only when they differ does it rewrite the
 * file, store the new tag and call the overridable hook. The JSON holds an "app" block of
 * shortcuts that open an in-app and a "type" block of shortcuts that create objects. Icon files
 * are looked up by name first and reused when they already exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using Newtonsoft.Json;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Theming;
using Theme = DorvaLin.Core.Base.Theming.Theme;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut
{
    public class DesktopShortcutService : IDesktopShortcutService
    {
        /// <summary>
        /// Name of the configuration file inside DesktopShortcutsFolder; it is replaced as a whole
        /// on each write.
        /// </summary>
        private const string FILE_NAME = "config.json";
        /// <summary>
        /// JSON property names used by the writer; APPS_BLOCK and TYPES_BLOCK also serve as section
        /// markers in the tag string.
        /// </summary>
        private const string HEADERCOLOR = "headerColor";
        private const string EMPTY_MESSAGE = "emptyMessage";
        private const string APPS_BLOCK = "app";
        private const string TYPES_BLOCK = "type";
        private const string TITLE = "title";
        private const string ITEMS = "items";
        private const string BACKGROUNDCOLOR = "background";
        private const string ICON_PATH = "icon";
        private const string CAPTION = "caption";
        private const string COMMAND = "command";
        private const string ETAG = "etag";
        private const string INAPP_ID = "inAppId";
        private const string ICON_HASH = "iconHash";

        /// <summary>
        /// Candidate shortcuts in output order, used by both JSON blocks and the tag. An entry
        /// whose app id is not found in the in-app repository is skipped everywhere. An entry with
        /// an empty item list can only appear in the app block.
        /// </summary>
        private readonly DesktopShortcut[] _possibleShortcuts =
        {
            new DesktopShortcut("smartdesign.calendar", new List<DesktopShortcutCommandItem>
            {
                new DesktopShortcutCommandItem(ObjectTypeNames.Appointment, "appointment/new", "smartdesign.base.new"),
            }),
            new DesktopShortcut("smartdesign.address", new List<DesktopShortcutCommandItem>
            {
                new DesktopShortcutCommandItem(ObjectTypeNames.Address,
                    "address/new?subtype=single",
                    "smartdesign.address.new_contact",
                    Strings.AddressSingleContact),
                new DesktopShortcutCommandItem(ObjectTypeNames.Address,
                    "address/new?subtype=company",
                    "smartdesign.address.new_company",
                    useTitleFromCommand: true),
                new DesktopShortcutCommandItem(ObjectTypeNames.Address,
                    "address/new?subtype=cardscanner",
                    "smartdesign.address.new_from_businesscard",
                    useTitleFromCommand: true),
            }),
            new DesktopShortcut("smartdesign.document", new List<DesktopShortcutCommandItem>()),
            new DesktopShortcut("smartdesign.todo", new List<DesktopShortcutCommandItem>
            {
                new DesktopShortcutCommandItem(ObjectTypeNames.Todo, "todo/new", "smartdesign.base.new"),
            }),
            new DesktopShortcut("smartdesign.opportunity", new List<DesktopShortcutCommandItem>
            {
                new DesktopShortcutCommandItem(ObjectTypeNames.Opportunity, "gwopportunity/new", "smartdesign.base.new"),
            }),
            new DesktopShortcut("smartdesign.ticket", new List<DesktopShortcutCommandItem>()),
        };

        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly IImageProviders _imageProviders;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly ICrossImageLoader _crossImageLoader;
        /// <summary>
        /// Holds the tag of the last written configuration, which is compared with a fresh tag on
        /// each update.
        /// </summary>
        private readonly IApplicationStates _applicationStates;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private static readonly ILogger Logger = LogManager.Get<DesktopShortcutService>();

        public DesktopShortcutService(IInAppDefinitionRepository inAppRepository, IImageProviders imageProviders, IStorageItemRepository storageItemRepository, ICommandDefinitionRepository commandDefinitionRepository, IAppSpecificStrings appSpecificStrings, ICrossImageLoader crossImageLoader, IApplicationStates applicationStates, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _inAppDefinitionRepository = inAppRepository;
            _imageProviders = imageProviders;
            _storageItemRepository = storageItemRepository;
            _commandDefinitionRepository = commandDefinitionRepository;
            _appSpecificStrings = appSpecificStrings;
            _crossImageLoader = crossImageLoader;
            _applicationStates = applicationStates;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Each exception from tag calculation, writing or icon handling is logged here and not
        /// rethrown. Because the stored tag is only replaced after a successful write, a failed run
        /// leaves the old tag, and the next call tries again.
        /// </summary>
        public async Task UpdateConfigurationAsync()
        {
            try
            {
                var currentTag = CalculateCurrentTag();
                var lastWrittenTag = _applicationStates.LastDesktopShortcutConfigurationTag.Value;
                // A missing stored tag never equals a computed tag, so the first call always
                // writes the file.
                if (!string.Equals(currentTag, lastWrittenTag))
                {
                    await WriteConfigurationAsync();
                    // Stored only after WriteConfigurationAsync returns; if the write throws, this
                    // line and the hook are skipped.
                    _applicationStates.LastDesktopShortcutConfigurationTag.Value = currentTag;
                    OnAfterConfigurationChanged();
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to update configuration", e);
            }
        }

        /// <summary>
        /// Extension point for subclasses, reached only after the file was written and the new tag
        /// stored.
        /// </summary>
        protected virtual void OnAfterConfigurationChanged()
        {
        }

        /// <summary>
        /// The whole document is built in memory and then written to the file in one call.
        /// </summary>
        private async Task WriteConfigurationAsync()
        {
            // If the scheme is blank, every item in both blocks is skipped, yet a file with empty
            // item arrays is still written.
            var protocolScheme = _appSpecificStrings.ProtocolScheme;
            var jsonBuilder = new System.Text.StringBuilder();
            using (var stringWriter = new StringWriter(jsonBuilder))
            using (var writer = new JsonTextWriter(stringWriter))
            {
                // Shape: { headerColor, emptyMessage, app: { title, items: [...] }, type: { title,
                // items: [...] } }.
                writer.WriteStartObject();
                writer.WritePropertyName(HEADERCOLOR);
                writer.WriteValue(Theme.Current.HeaderColor.GetHex());
                writer.WritePropertyName(EMPTY_MESSAGE);
                writer.WriteValue(Strings.DesktopShortcutNotAvailable);
                writer.WritePropertyName(APPS_BLOCK);
                writer.WriteStartObject();
                writer.WritePropertyName(TITLE);
                writer.WriteValue(Strings.DesktopShortcutTitleAccess);
                writer.WritePropertyName(ITEMS);
                writer.WriteStartArray();

                // Only drives the warning below; the arrays are written whether empty or not.
                var oneCreated = false;
                foreach (var possibleShortcut in _possibleShortcuts)
                {
                    if (!_inAppDefinitionRepository.TryGetInApp(possibleShortcut.AppId,
                        out InAppDefinition inAppDefinition))
                    {
                        continue;
                    }

                    var inAppActionCommand = $"{protocolScheme}://app/{possibleShortcut.AppId}";
                    var inAppName = inAppDefinition.Name;
                    // App shortcuts fall back to the theme's in-app color when the definition has
                    // no color of its own.
                    var backgroundColor = (inAppDefinition.Color ?? Theme.Current.GetInAppColor(inAppDefinition.Id)).GetHex();

                    if (string.IsNullOrWhiteSpace(protocolScheme) ||
                        string.IsNullOrWhiteSpace(inAppName) ||
                        string.IsNullOrWhiteSpace(backgroundColor))
                    {
                        continue;
                    }

                    // An empty path means the icon could not be saved, so this shortcut is left
                    // out.
                    var iconPath = await SaveIcon(inAppDefinition);
                    if (string.IsNullOrWhiteSpace(iconPath))
                    {
                        continue;
                    }

                    WriteShortcutItemJson(writer, inAppActionCommand, backgroundColor, iconPath, inAppName);
                    oneCreated = true;
                }

                if (!oneCreated)
                {
                    Logger.Warn("No app shortcuts were created");
                }

                writer.WriteEndArray();
                writer.WriteEndObject();
                writer.WritePropertyName(TYPES_BLOCK);
                writer.WriteStartObject();
                writer.WritePropertyName(TITLE);
                writer.WriteValue(Strings.DesktopShortcutTitleCreation);
                writer.WritePropertyName(ITEMS);
                writer.WriteStartArray();
                // Reset so the second warning reflects only the type block.
                oneCreated = false;
                foreach (var possibleShortcut in _possibleShortcuts)
                {
                    foreach (var item in possibleShortcut.Items)
                    {
                        CommandDefinition commandDefinition;
                        // Any exception from the command lookup skips just this item instead of
                        // ending the whole write.
                        try
                        {
                            commandDefinition = _commandDefinitionRepository.GetCommandDefinition(item.CommandId);
                        }
                        catch
                        {
                            continue;
                        }
                        // The item needs its app to exist and an object type definition that
                        // allows creation; otherwise it is skipped.
                        if (!_inAppDefinitionRepository.TryGetInApp(possibleShortcut.AppId,
                                out var inAppDefinition) ||
                            !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(item.ObjectTypeName, out var objectTypeDefinition) ||
                            !objectTypeDefinition.CanCreate)
                        {
                            continue;
                        }

                        var command = $"{protocolScheme}://type/{item.Path}";
                        string title;
                        // Title order: the explicit item title; otherwise, if UseTitleFromCommand
                        // is set, the command's InGroupLabel or else its Label; otherwise the
                        // type's singular display name, or the command Label when that is empty.
                        // The company item, for example, has no title and the flag set, so it uses
                        // the command's InGroupLabel when that is not blank.
                        if (string.IsNullOrWhiteSpace(item.Title))
                        {
                            if (item.UseTitleFromCommand)
                            {
                                var label = !string.IsNullOrWhiteSpace(commandDefinition.InGroupLabel)
                                    ? commandDefinition.InGroupLabel
                                    : commandDefinition.Label;
                                title = label;
                            }
                            else if (!string.IsNullOrEmpty(objectTypeDefinition.DisplayNameSingular))
                            {
                                title = objectTypeDefinition.DisplayNameSingular;
                            }
                            else
                            {
                                title = commandDefinition.Label;
                            }

                        }
                        else
                        {
                            title = item.Title;
                        }
                        // Unlike the app block there is no theme fallback, so an app without its
                        // own color gets an app shortcut but none of its type shortcuts.
                        var backgroundColor = inAppDefinition.Color?.GetHex();

                        if (string.IsNullOrWhiteSpace(protocolScheme) ||
                            string.IsNullOrWhiteSpace(title) ||
                            string.IsNullOrWhiteSpace(backgroundColor))
                        {
                            continue;
                        }

                        // The icon comes from the in-app, not from the type, so items of one app
                        // share the file saved earlier.
                        var iconPath = await SaveIcon(inAppDefinition);
                        if (string.IsNullOrWhiteSpace(iconPath))
                        {
                            continue;
                        }

                        WriteShortcutItemJson(writer, command, backgroundColor, iconPath, title);
                        oneCreated = true;
                    }
                }

                if (!oneCreated)
                {
                    Logger.Warn("No type shortcuts were created");
                }

                writer.WriteEndArray();
                writer.WriteEndObject();
                writer.WriteEndObject();
            }

            // Read after the using block has disposed the writers, which flushes all written JSON
            // into the builder.
            var json = jsonBuilder.ToString();
            await _storageItemRepository.DesktopShortcutsFolder.GetFile(FILE_NAME).WriteStringAsync(json);
        }

        /// <summary>
        /// Writes one item object with the properties command, background, caption and icon, in
        /// that order.
        /// </summary>
        private void WriteShortcutItemJson(JsonTextWriter writer, string command, string background, string iconPath, string caption)
        {
            writer.WriteStartObject();
            writer.WritePropertyName(COMMAND);
            writer.WriteValue(command);
            writer.WritePropertyName(BACKGROUNDCOLOR);
            writer.WriteValue(background);
            writer.WritePropertyName(CAPTION);
            writer.WriteValue(caption);
            writer.WritePropertyName(ICON_PATH);
            writer.WriteValue(iconPath);
            writer.WriteEndObject();
        }

        private async Task<string> SaveIcon(InAppDefinition inAppDefinition)
        {
            var fileName = $"{(string.IsNullOrWhiteSpace(inAppDefinition.Icon.Hash) ? inAppDefinition.Id : inAppDefinition.Icon.Hash)}.png";
            var iconFolder = _storageItemRepository.DesktopShortcutsFolder.GetSubFolder("Icons");
            var file = iconFolder.GetFile(fileName);
            var iconPath = file.Path;
            // An existing file with that name is returned as it is, without loading the image
            // again.
            if (await file.ExistsAsync())
            {
                return iconPath;
            }

            // This call is outside the try block, so an exception here ends the whole
            // configuration write and is logged by UpdateConfigurationAsync.
            var icon = _imageProviders.GetIconImage(inAppDefinition.Icon);
            try
            {
                var stream = await _crossImageLoader.GetImageStreamAsync(icon);
                using (stream)
                {
                    await file.WriteStreamAsync(stream);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to save icon", e);
                // An empty path tells the caller to skip the shortcut.
                iconPath = string.Empty;
            }

            return iconPath;
        }

        /// <summary>
        /// The tag covers, per found app, its id, name, color hex and icon hash, and per creatable
        /// item its type name, title or singular display name, plus the app color and hash. Header
        /// color, message strings, the protocol scheme and command labels are not part of it, so a
        /// change only in those leaves the file as it is.
        /// </summary>
        private string CalculateCurrentTag()
        {
            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.AppendLine(APPS_BLOCK);
            foreach (var possibleShortcut in _possibleShortcuts)
            {
                if (_inAppDefinitionRepository.TryGetInApp(possibleShortcut.AppId,
                    out InAppDefinition inAppDefinition))
                {
                    stringBuilder.AppendLine(inAppDefinition.Id);
                    stringBuilder.AppendLine(inAppDefinition.Name);
                    // Missing colors and hashes become empty lines, which keeps the line positions
                    // of the following values stable.
                    stringBuilder.AppendLine(inAppDefinition.Color?.GetHex() ?? string.Empty);
                    stringBuilder.AppendLine(inAppDefinition.Icon.Hash ?? string.Empty);
                }
            }

            stringBuilder.AppendLine(TYPES_BLOCK);
            foreach (var possibleShortcut in _possibleShortcuts)
            {
                if (_inAppDefinitionRepository.TryGetInApp(possibleShortcut.AppId,
                    out InAppDefinition inAppDefinition))
                {
                    foreach (var item in possibleShortcut.Items)
                    {
                        if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(item.ObjectTypeName, out var objectTypeDefinition) ||
                            !objectTypeDefinition.CanCreate)
                        {
                            continue;
                        }

                        stringBuilder.AppendLine(item.ObjectTypeName);
                        if (!string.IsNullOrEmpty(item.Title))
                        {
                            stringBuilder.AppendLine(item.Title);
                        }
                        else
                        {
                            stringBuilder.AppendLine(objectTypeDefinition.DisplayNameSingular);
                        }
                        stringBuilder.AppendLine(inAppDefinition.Color?.GetHex() ?? string.Empty);
                        stringBuilder.AppendLine(inAppDefinition.Icon.Hash ?? string.Empty);
                    }
                }
            }

            // The text is reduced to the decimal form of its string hash code, which is what gets
            // stored and compared.
            return stringBuilder.ToString().GetHashCode().ToString();
        }

        /// <summary>
        /// Pairs an in-app id with the create commands offered for it.
        /// </summary>
        private class DesktopShortcut
        {
            public DesktopShortcut(string appId, IReadOnlyList<DesktopShortcutCommandItem> items)
            {
                AppId = appId;
                Items = items;
            }

            public string AppId { get; }

            public IReadOnlyList<DesktopShortcutCommandItem> Items { get; }
        }

        private class DesktopShortcutCommandItem
        {
            /// <summary>
            /// commandId defaults to "smartdesign.base.new"; an empty title makes the writer pick a
            /// title from the command or the object type.
            /// </summary>
            public DesktopShortcutCommandItem(ObjectTypeName objectTypeName, string path, string commandId = "smartdesign.base.new", string title = "", bool useTitleFromCommand = false)
            {
                CommandId = commandId;
                Path = path;
                ObjectTypeName = objectTypeName;
                Title = title;
                UseTitleFromCommand = useTitleFromCommand;
            }

            public string CommandId { get; }

            public string Path { get; }

            public ObjectTypeName ObjectTypeName { get; }

            public string Title { get; }

            /// <summary>
            /// When set and no title is given, the caption comes from the command's labels rather
            /// than from the object type.
            /// </summary>
            public bool UseTitleFromCommand { get; }
        }
    }
}
