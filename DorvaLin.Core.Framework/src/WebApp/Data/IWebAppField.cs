/*
 * A data field exposed to web apps through interop. It serializes its value to JSON, takes updates
 * from JSON, raises a Changed event, carries a unit string, and is released with Unload.
 */
using System;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.Common.Web;
using DorvaLin.Core.Framework.WebApp.Interop;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Data {
    public interface IWebAppField : IWebAppInteropObjectFromProperty {
        FieldName FieldName { get; }
        
        event EventHandler Changed;
        
        string Unit { get; }
        
        JToken SerializeValue();
        
        void UpdateFromJson(JToken newFieldJson);
        
        void Unload();
    }
}
