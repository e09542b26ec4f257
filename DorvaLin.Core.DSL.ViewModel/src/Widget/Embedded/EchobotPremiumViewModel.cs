/*
 * Builds the values substituted into an embedded page URL. It extends the base per-field lookup
 * with two special fields, the signed-in user's email and EBIDNUMBER, which are Base64 encoded;
 * every other field uses the base URI-escaped lookup.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
  public class EchobotPremiumViewModel : HtmlFrameViewModel
  {
    private readonly ISession _session;
    public override bool JavaScriptEnabled { get; } = true;

    public EchobotPremiumViewModel(IWebViewCertificateManager webViewCertificateManager,
      IMainThreadDispatcher mainThreadDispatcher, ISession session) : base(webViewCertificateManager,
      mainThreadDispatcher)
    {
      _session = session;
    }

    protected override IEnumerable<string> GetInputFieldValues(ICoreDataObject coreDataObject,
      IEnumerable<FieldName> inputFieldNames)
    {
      foreach (var inputFieldName in inputFieldNames)
      {
        // The email comes from the session rather than the data object, and it is Base64 encoded
        // without URI escaping.
        if (inputFieldName == (FieldName) "USEREMAILADDRESS")
          yield return GetBase64Encoded(GetUserEmailAddress());
        else if (inputFieldName == (FieldName) "EBIDNUMBER")
        {
          // The value is URI-escaped first and then Base64 encoded, so "a b" becomes the Base64 of
          // "a%20b".
          var ebidNumber = GetInputFieldValue(coreDataObject, inputFieldName);
          yield return GetBase64Encoded(ebidNumber);
        }
        else
          yield return GetInputFieldValue(coreDataObject, inputFieldName);
      }
    }

    private string GetUserEmailAddress()
    {
      var emailAddress = _session?.CurrentUser?.EmailAddress ?? string.Empty;

      // A display form such as "Name <user@host>" yields "user@host". Without angle brackets, the
      // raw value is returned unchanged. A null session or user gives an empty string.
      var match = Regex.Match(emailAddress, @"\<([^>]*)\>");
      if (match.Success &&
          match.Groups.Count > 1)
        return match.Groups[1].Value;

      return emailAddress;
    }

    private string GetBase64Encoded(string value)
    {
      // Null is encoded as the empty string, which gives an empty result.
      return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value ?? string.Empty));
    }
  }
}
