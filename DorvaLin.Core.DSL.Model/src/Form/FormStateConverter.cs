/*
 * Maps a form state name to FormState, ignoring case.
 */
using System;
namespace DorvaLin.Core.DSL.Model.Form
{
    public static class FormStateConverter
    {
        public static FormState? FromString(string formState)
        {
            // Null input stays null through the null-conditional call and reaches default. For
            // example, "EDIT" gives Edit, while "view" gives null.
            switch (formState?.ToLowerInvariant())
            {
                case "read":
                    return FormState.Read;
                case "edit":
                    return FormState.Edit;
                default:
                    return null;
            }
        }
    }
}
