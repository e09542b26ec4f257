/*
 * A selector group that acts as a switch over its children: at most one child is checked, and
 * unchecking the group remembers which child was checked so that checking it again restores that
 * child. Children report taps through OnChildSelected.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
  public class RegisteredAppointmentsSelectorGroupViewModel : IRegisteredAppointmentsSelectorGroupViewModel
  {
    private readonly List<RegisteredAppointmentsSelectorGroupItemViewModel> _children;
    /// <summary>
    /// Index restored on re-check. It starts at 0 and is updated only when the group is unchecked.
    /// </summary>
    private int _childCheckedWhenDeselectingParent;

    public bool Enabled { get; }
    private bool _checked;

    public bool Checked
    {
      get => _checked;
      // Example: children A, B, C with B checked. Unchecking stores index 1 and clears B, and
      // checking again sets B. If nothing was checked, the index resets to 0 and A is checked on
      // return.
      private set
      {
        _checked = value;
        if (_children == null || !_children.Any())
          return;
        if (_checked)
        {
          _children[_childCheckedWhenDeselectingParent].Checked = true;
        }
        else
        {
          var childCheckedIndex = _children.FindIndex(child => child.Checked);
          if (childCheckedIndex == -1)
          {
            _childCheckedWhenDeselectingParent = 0;
          }
          else
          {
            _childCheckedWhenDeselectingParent = childCheckedIndex;
            _children[childCheckedIndex].Checked = false;
          }
        }
      }
    }

    public string Title { get; }

    /// <summary>
    /// A null list becomes empty, and the setter then skips all child handling.
    /// </summary>
    public RegisteredAppointmentsSelectorGroupViewModel(string groupName, List<RegisteredAppointmentsSelectorGroupItemViewModel> children)
    {
      Title = groupName;

      _children = children ?? new List<RegisteredAppointmentsSelectorGroupItemViewModel>();
      var checkedChildren = _children.Where(child => child.Checked).ToList();
      var hasMandatoryChild = _children.Any(child => child.Mandatory);

      // A group with any mandatory child cannot be toggled and starts checked. _checked is
      // assigned directly so the setter's side effects do not run here.
      Enabled = !hasMandatoryChild;
      _checked = hasMandatoryChild || checkedChildren.Any();

      // If several children are checked as initial state: keep only the first one checked
      if (checkedChildren.Count > 1)
      {
        foreach (var child in _children)
          child.Checked = child == checkedChildren.First();
      }
      else if (hasMandatoryChild && !checkedChildren.Any())
      {
        // Mandatory group with no checked child: the first child is checked.
        foreach (var child in _children)
          child.Checked = child == _children.First();
      }
    }

    public void OnTapped()
    {
      if (!Enabled) return;

      Checked = !Checked;
    }

    /// <summary>
    /// Checks the selected child and clears the others; a node that is not among the children
    /// clears all of them.
    /// </summary>
    public void OnChildSelected(IRegisteredAppointmentsSelectorNodeViewModel selectedItem)
    {
      foreach (var child in _children)
        child.Checked = selectedItem == child;
    }
  }
}
