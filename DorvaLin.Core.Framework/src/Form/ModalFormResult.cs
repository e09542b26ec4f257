/*
 * Records how a modal form ended and optionally a result object, which callers read back by
 * requesting a type.
 */
namespace DorvaLin.Core.Framework.Form {
    public partial class ModalFormResult {
        private readonly object _resultObject;

        public ModalFormResultType Type { get; }

        public ModalFormResult(ModalFormResultType type) {
            Type = type;
            ResultType = type;
        }

        /// <summary>
        /// Reachable only through CreateWithResultObject.
        /// </summary>
        private ModalFormResult(ModalFormResultType type, object resultObject) : this(type) {
            _resultObject = resultObject;
        }

        /// <summary>
        /// The type defaults to Positive when only an object is supplied.
        /// </summary>
        public static ModalFormResult CreateWithResultObject<TResultObject>(TResultObject resultObject,
                                                                            ModalFormResultType type
                                                                                = ModalFormResultType.Positive) {
            return new ModalFormResult(type, resultObject);
        }

        /// <summary>
        /// Returns true only when the stored object is of the requested type. For example, a stored
        /// 5 read as int or object gives true, read as string gives false, and a null object always
        /// gives false with a default out value.
        /// </summary>
        public bool TryGetResultObject<TResultObject>(out TResultObject resultObject) {
            resultObject = default(TResultObject);
            if (_resultObject is TResultObject ResultObject) {
                resultObject = ResultObject;
            }

            return _resultObject is TResultObject;
        }
    }
}
