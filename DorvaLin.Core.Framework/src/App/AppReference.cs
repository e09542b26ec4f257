/*
 * Encodes and parses the string form of a launcher target. A plain id is an app, "appId:groupId"
 * is an app inside a group, and the app-selection prefix followed by a colon and an id is a group.
 */
using System;
using System.Text.RegularExpressions;

namespace DorvaLin.Core.Framework.App
{
   public class AppReference
   {
      /// <summary>
      /// The greedy app part splits at the last colon, so "a:b:c" yields app "a:b" in group "c". A
      /// string with no colon, or with its only colon first or last, does not match and is taken as
      /// a plain app id.
      /// </summary>
      private static readonly Regex _groupRegex = new Regex(@"^(?<appId>.+)\:(?<groupId>.+)$");

      public string Id { get; private set; }
      public string ParentGroupId { get; private set; }
      public bool IsGroup { get; private set; }

      public string ReferenceId => GetReferenceId();

      public static AppReference CreateFromAppReferenceId(string appReferenceId)
      {
         if (string.IsNullOrEmpty(appReferenceId))
         {
            return CreateFromAppId(string.Empty); // prevents possible "null" navigation state, but should not exist
         }

         Match match = _groupRegex.Match(appReferenceId);

         if (match.Success)
         {
            string appId = match.Groups["appId"].Value;
            string groupId = match.Groups["groupId"].Value;

            // The app-selection prefix, compared ignoring case, marks a group whose id is the text
            // after the colon.
            if ("smartdesign.appselection".Equals(appId, StringComparison.OrdinalIgnoreCase))
            {
               return CreateFromGroupId(groupId);
            }

            return CreateFromAppId(appId, groupId);
         }

         return CreateFromAppId(appReferenceId);
      }

      public static AppReference CreateFromAppId(string appId, string parentGroupId = null)
      {
         return new AppReference { Id = appId, IsGroup = false, ParentGroupId = parentGroupId };
      }

      public static AppReference CreateFromGroupId(string groupId)
      {
         return new AppReference { Id = groupId, IsGroup = true };
      }

      private string GetReferenceId()
      {
         if (IsGroup)
         {
            return "smartdesign.appselection:" + Id;
         }

         // A null or empty parent gives just the id.
         return string.IsNullOrEmpty(ParentGroupId) ? Id : Id + ":" + ParentGroupId;
      }
   }
}
