/*
 * Immutable list item carrying only the text of a business card field that was not recognized as a
 * known field.
 */
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Overview
{
    public class BusinessCardOverviewUnrecognizedFieldListItemViewModel : BaseViewModel
    {
        public string Content { get; }

        public BusinessCardOverviewUnrecognizedFieldListItemViewModel(string content)
        {
            Content = content;
        }
    }
}
