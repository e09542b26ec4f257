/*
 * Turns custom form content into a navigation request. It builds a CustomForm with an owner whose
 * reconfiguration does nothing, creates the form's view model, and wraps that view model together
 * with its source intent, the source form and the given navigation flags.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Form.Custom
{
  internal class CustomFormNavigationFactory : ICustomFormNavigationFactory
  {
    private readonly IFormViewModelFactory _formViewModelFactory;
    private readonly ICrossControlFactory _crossControlFactory;

    public CustomFormNavigationFactory(IFormViewModelFactory formViewModelFactory, ICrossControlFactory crossControlFactory)
    {
      _formViewModelFactory = formViewModelFactory;
      _crossControlFactory = crossControlFactory;
    }

    public NavigationRequest Create(IFormViewModel sourceForm, ICustomFormContent customFormContent, NavigationFlags navigationFlags = NavigationFlags.None)
    {
      var testCustomForm = new CustomForm(_formViewModelFactory, _crossControlFactory, new CustomFormOwner(), customFormContent);
      var formViewModel = testCustomForm.CreateForm(null);
      return new NavigationRequest(formViewModel.SourceIntent, sourceForm, formViewModel, navigationFlags);
    }

    /// <summary>
    /// ReconfigureFormAsync returns an already completed task, so reconfiguration requests from
    /// forms built here have no effect.
    /// </summary>
    private class CustomFormOwner : ICustomFormOwner
    {
      public Task ReconfigureFormAsync()
      {
        return Task.CompletedTask;
      }
    }
  }
}
