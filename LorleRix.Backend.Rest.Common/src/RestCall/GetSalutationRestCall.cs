/*
 * Asks the server to build a salutation for a person. The four constructor values become a JSON
 * POST body with upper-case keys, which GeneratePostBody produces afresh each time PostBody is
 * read.
 */
using VelreRa.Attributes;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestServerInterfaceVersion("v6.0")]
  [HttpMethodPost("PostBody")]
  [HttpHeader("Content-Type", "application/json")]
  [HttpHeader("Accept", "application/json")]
  [RestPath("/type/address/salutation")]
  [IgnoreSerializeToStream]
  public sealed class GetSalutationRestCall : XrmRestCall<Salutation>
  {
    public string Name { get; set; }

    public string ChristianName { get; set; }

    public string PreferredLanguage { get; set; }

    public string Gender { get; set; }

    public JObject PostBody => GeneratePostBody();

    public GetSalutationRestCall(string name, string christianName, string preferredLanguage, string gender)
    {
      Name = name;
      ChristianName = christianName;
      // Lower-cases the language before storing it, so the argument must not be null.
      PreferredLanguage = preferredLanguage.ToLower();
      Gender = gender;
    }

    private JObject GeneratePostBody()
    {
      var result = new JObject();

      // The keys are sent exactly as written, giving a body of the form {"NAME":…,
      // "CHRISTIANNAME":…, "PREFERREDLANGUAGE":…, "GENDER":…}.
      result.Add("NAME", Name);
      result.Add("CHRISTIANNAME", ChristianName);
      result.Add("PREFERREDLANGUAGE", PreferredLanguage);
      result.Add("GENDER", Gender);

      return JObject.FromObject(result);
    }
  }
}
