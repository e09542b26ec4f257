// Stand-in for the Android host API: the device's address book that the contacts provider answers from. It holds what the
// host's data folder gives it: the vCards of contacts.vcf there (FN, N, ORG, TEL, EMAIL are read), each contact in the
// account's one group, "My Contacts", as a device's account keeps them; without the file it is empty. A query's selection
// is read as terms joined by AND: column='text', column=? or a number, column IN (numbers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Database;
using static Android.Provider.ContactsContract.CommonDataKinds;

namespace Android.Provider
{
    static class AddressBook
    {
        static List<Dictionary<string, object>> ReadRows()
        {
            var rows = new List<Dictionary<string, object>>();
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "contacts.vcf");
            if (!File.Exists(file))
            {
                return rows;
            }
            // Contact ids are numbered from 1 in file order on each read, so an id holds only
            // while the file is unchanged.
            long id = 0;
            string name = null;
            foreach (var line in File.ReadAllLines(file))
            {
                var colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                var key = line.Substring(0, colon).ToUpperInvariant();
                var value = line.Substring(colon + 1).Trim();
                var parts = value.Split(';');
                void Add(string mimetype, params object[] data)
                {
                    var row = new Dictionary<string, object> { ["contact_id"] = id, ["raw_contact_id"] = id, ["mimetype"] = mimetype };
                    for (int i = 0; i < data.Length; i++)
                    {
                        row["data" + (i + 1)] = data[i];
                    }
                    rows.Add(row);
                }
                if (key == "BEGIN" && value.Equals("VCARD", StringComparison.OrdinalIgnoreCase))
                {
                    id++;
                    Add(GroupMembership.ContentItemType, 1L);
                }
                else if (key == "FN")
                {
                    name = value;
                }
                else if (key == "N")
                {
                    Add(StructuredName.ContentItemType, null, parts.ElementAtOrDefault(1), parts[0], parts.ElementAtOrDefault(3), parts.ElementAtOrDefault(2), parts.ElementAtOrDefault(4));
                }
                else if (key == "ORG")
                {
                    Add(Organization.ContentItemType, parts[0]);
                }
                else if (key.StartsWith("TEL"))
                {
                    Add(Phone.ContentItemType, value, (long)(key.Contains("CELL") ? PhoneDataKind.Mobile : key.Contains("HOME") ? PhoneDataKind.Home : PhoneDataKind.Work));
                }
                else if (key.StartsWith("EMAIL"))
                {
                    Add(Email.ContentItemType, value, (long)(key.Contains("HOME") ? EmailDataKind.Home : EmailDataKind.Work));
                }
                else if (key == "END")
                {
                    rows.Where(row => (long)row["contact_id"] == id).ToList().ForEach(row => row["display_name"] = name);
                    name = null;
                }
            }
            return rows;
        }

        internal static ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs)
        {
            var rows = ReadRows();
            var path = uri.Path.Trim('/').Split('/');
            if (path[0] == "groups")
            {
                rows = rows.Count == 0 ? rows : new List<Dictionary<string, object>> { new Dictionary<string, object> { ["_id"] = 1L, ["title"] = "My Contacts" } };
            }
            else if (path[0] == "contacts" && path.Length == 1)
            {
                rows = rows.Where(row => (string)row["mimetype"] == GroupMembership.ContentItemType)
                    .Select(row => new Dictionary<string, object> { ["_id"] = row["contact_id"], ["display_name"] = row["display_name"] }).ToList();
            }
            else if (path[0] == "contacts")
            {
                rows = rows.Where(row => row["contact_id"].ToString() == path[1]).ToList();
            }
            var args = new Queue<string>(selectionArgs ?? new string[0]);
            // Only terms of these forms joined by AND are read. A term in any other form keeps no
            // row, whereas the provider runs the selection as SQL.
            foreach (var term in Regex.Split(selection ?? "", " AND ").Where(term => term.Length > 0))
            {
                var match = Regex.Match(term.Trim(), @"^(\w+)\s*(=|IN)\s*(.+)$");
                var column = match.Groups[1].Value;
                var value = match.Groups[3].Value;
                var values = match.Groups[2].Value == "IN" ? value.Trim('(', ')').Split(',').Select(v => v.Trim()).ToArray()
                    : new[] { value == "?" ? args.Dequeue() : value.Trim('\'') };
                rows = rows.Where(row => row.TryGetValue(column, out var cell) && values.Contains(cell?.ToString())).ToList();
            }
            // ContentResolver.query returns every column for a null projection. Here, the loop
            // below needs the column names, so a null projection fails as soon as a row matches.
            var cursor = new MatrixCursor(projection, rows.Count);
            foreach (var row in rows)
            {
                var builder = cursor.NewRow();
                foreach (var column in projection)
                {
                    builder.AddValue(row.TryGetValue(column, out var cell) ? cell : null);
                }
            }
            return cursor;
        }
    }
}
