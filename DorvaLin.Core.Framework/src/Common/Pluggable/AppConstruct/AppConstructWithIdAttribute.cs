/*
 * Abstract AppConstructAttribute that adds a string Id, fixed at construction and exposed
 * read-only.
 */
namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
   public abstract class AppConstructWithIdAttribute : AppConstructAttribute
   {
      public string Id { get; }

      protected AppConstructWithIdAttribute(string id)
      {
         Id = id;
      }
   }
}
