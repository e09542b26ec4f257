/*
 * Builds an XML mapping document for importing address book contacts into the ADDRESS server
 * object type, then writes it to the output file as one string. A skeleton with a single mapping
 * element comes first, and every later element is appended under that element. The
 * client-to-server section, holding a create action and optional duplicate-check keys, is added
 * first. One mapping per distinct contact field follows, then the tags mapping when requested.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using VelreRa.Storage;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class ImportMappingsFileGenerator : IImportMappingsFileGenerator
    {
        public async Task CreateMappingsFile(AddressBookContacts contacts, ICrossPlatformFile outFile, bool ignoreDuplicates, bool hasTags = false)
        {
            XNamespace xmlNs = XNamespace.Get("http://mapping.datatransfer.zaldetor.open.de");

            XDocument xmlDocument = GenerateBaseDocument(xmlNs);

            AddClientToServerMappings(xmlDocument, xmlNs, ignoreDuplicates);

            // Each field maps to a server field of the same name; for example, field NAME gives
            // clientfield NAME and serverfield NAME.
            foreach (FieldName fieldName in GetFieldNamesToMap(contacts))
            {
                AddFieldMapping(xmlDocument, xmlNs, fieldName, fieldName);
            }

            // hasTags comes from the caller, not from the contacts, so the tags mapping depends
            // only on that flag.
            if (hasTags)
            {
                AddTagsMapping(xmlDocument, xmlNs);
            }

            await outFile.WriteStringAsync(xmlDocument.ToString());
        }

        private FieldName[] GetFieldNamesToMap(AddressBookContacts contacts)
        {
            // The set keeps each field name once even when many contacts carry it. The
            // image-import field is left out, as in the CSV export, and the null-conditional
            // ToString keeps a null key from throwing here.
            var fieldNames = new HashSet<FieldName>();
            foreach (DataObject record in contacts)
            {
                foreach (var pair in record.Fields)
                {
                    if (!"IMAGE_FOR_IMPORT".Equals(pair.Key?.ToString()))
                    {
                        fieldNames.Add(pair.Key);
                    }
                }
            }
            return fieldNames.ToArray();
        }

        private static XDocument GenerateBaseDocument(XNamespace xmlNs)
        {
            // The skeleton holds exactly one mapping element, and the First() lookups in the other
            // helpers rely on it; without that element they would throw.
            return new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XElement(xmlNs + "mappings",
                    new XElement(xmlNs + "mapping",
                        new XAttribute("recordtypeid", "*"),
                        new XAttribute("version", ""),
                        new XElement(xmlNs + "serverobjecttype",
                            new XAttribute("name", "ADDRESS")
                        )
                    )
                )
            );
        }

        private static void AddFieldMapping(XDocument xmlDocument, XNamespace xmlNs, string clientFieldName, string serverFieldName)
        {
            xmlDocument.Descendants(xmlNs + "mapping").First().Add(
                new XElement(xmlNs + "fieldmapping",
                    new XAttribute("direction", "client_to_server"),
                    new XElement(xmlNs + "clientfields",
                        new XElement(xmlNs + "clientfield",
                            new XAttribute("name", clientFieldName)
                        )
                    ),
                    new XElement(xmlNs + "serverfields",
                        new XElement(xmlNs + "serverfield",
                            new XAttribute("name", serverFieldName)
                        )
                    )
                )
            );
        }

        private static void AddTagsMapping(XDocument xmlDocument, XNamespace xmlNs)
        {
            // Unlike a field mapping, the server side here is an empty tagfield element instead of
            // a named serverfield.
            xmlDocument.Descendants(xmlNs + "mapping").First().Add(
                new XElement(xmlNs + "fieldmapping",
                    new XAttribute("direction", "client_to_server"),
                    new XElement(xmlNs + "clientfields",
                        new XElement(xmlNs + "clientfield",
                            new XAttribute("name", FieldNames.Tags)
                        )
                    ),
                    new XElement(xmlNs + "serverfields",
                        new XElement(xmlNs + "tagfield")
                    )
                )
            );
        }

        private static void AddClientToServerMappings(XDocument xmlDocument, XNamespace xmlNs, bool ignoreDuplicates)
        {
            XElement clientToServerMapping =
                new XElement(xmlNs + "clienttoservermapping");
            // The element is attached before it has children; it is the same object, so the action
            // and keys added after this still appear in the document.
            xmlDocument.Descendants(xmlNs + "mapping").First().Add(clientToServerMapping);
            clientToServerMapping.Add(
                new XElement(xmlNs + "action",
                    new XAttribute("class", "de.zaldetor.open.datatransfer.mapping.commands.CreateCommand")
                )
            );

            // With ignoreDuplicates set, a serverprimarykeys element lists one serverfield per
            // duplicate-check field name; otherwise no keys are written.
            if (ignoreDuplicates)
            {
                XElement serverPrimaryKeys = new XElement(xmlNs + "serverprimarykeys");
                clientToServerMapping.Add(serverPrimaryKeys);
                foreach (FieldName fieldName in AddressBookImportService.DuplicateCheckFieldNames)
                {
                    serverPrimaryKeys.Add(
                        new XElement(xmlNs + "serverfield",
                            new XAttribute("name", fieldName)
                        )
                    );
                }
            }
        }
    }
}
