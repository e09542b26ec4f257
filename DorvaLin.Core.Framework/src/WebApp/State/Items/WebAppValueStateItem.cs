using Newtonsoft.Json.Linq;
using System;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.State;

namespace DorvaLin.Core.Framework.WebApp.State.Items
{
    /// <summary>
    /// Local state item, which stores a string or an object.
    /// </summary>
    /// <typeparam name="T">Type of the value stored in the state item.</typeparam>
    public sealed class WebAppValueStateItem<T> : IWebAppSerializableStateItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebAppValueStateItem{T}"/> class.
        /// </summary>
        /// <param name="value">Value to be stored in state item.</param>
        public WebAppValueStateItem(T value)
        {
            // Kept as given and never replaced, so every Serialize call wraps this same value.
            _value = value;
        }

        /// <summary>
        /// Serializes the state item value into JSON token.
        /// </summary>
        /// <returns>JSON token containing state item value.</returns>
        public JToken Serialize()
        {
            // The value is wrapped as one JSON primitive rather than serialized as an object
            // graph; a null value gives a JSON null token.
            return new JValue(_value);
        }

        /// <summary>
        /// Releases the resources occupied by the state item.
        /// </summary>
        public void Unload()
        {}

        /// <summary>
        /// Value stored in state item.
        /// </summary>
        private readonly T _value;
    }
}
