/*
 * Wraps a byte array for handing to the web app as a value tagged with the DataView type, with the
 * bytes carried as a Base64 string under "data".
 */
using Newtonsoft.Json.Linq;
using System;

namespace DorvaLin.Core.Framework.WebApp.Interop
{
    public class WebAppInteropDataView : IWebAppInteropSerializable
    {
        public byte[] Data { get; }

        public WebAppInteropDataView(byte[] data)
        {
            this.Data = data;
        }

        public JToken Serialize()
        {
            var jObject = WebAppInteropValues.CreateSerializedValue(WebAppInteropValueType.DataView);
            jObject["data"] = Convert.ToBase64String(this.Data);
            return jObject;
        }
    }
}
