/*
 * Immutable item data for one recognized business card field: an icon resource name and the text
 * that the recognized field list renderer binds and shows beside it.
 */
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Overview
{
    public class BusinessCardOverviewRecognizedFieldItemViewModel : BaseViewModel
    {
        public string IconName { get; }
        public string Content { get; }

        public BusinessCardOverviewRecognizedFieldItemViewModel(string iconName, string content)
        {
            IconName = iconName;
            Content = content;
        }
    }
}
