namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    using DorvaLin.Core.DSL.Model;
    using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
    using DorvaLin.Core.Framework.Common.Threading;
    using DorvaLin.Core.Framework.Scripting.Evaluators;

    /// <summary>
    /// Представляет элемент пользовательского интерфейса
    /// отображающий и позволяющий редактировать
    /// значение поля и его свойства.
    /// </summary>
    /// <typeparam name="TValue">
    /// Тип значения поля.
    /// </typeparam>
    public abstract class FieldViewModel<TValue> : FieldViewModel
    {
        /// <summary>
        /// Возвращает или задает значение поля.
        /// </summary>
        public virtual TValue Value
        {
            get { return this.GetValue(); }
            set { this.SetValue(value); }
        }

        /// <summary>
        /// Возвращает имя свойства, отображающего значение.
        /// </summary>
        protected sealed override string ValueFieldName
        {
            // nameof keeps the reported name in step with the property if it is renamed.
            get { return nameof(this.Value); }
        }

        /// <summary>
        /// Возвращает признак наличия значения.
        /// </summary>
        public sealed override bool HasValue
        {
            get
            {
                // Sealed, so subclasses change emptiness through IsEmptyValue or ValueIsEmpty
                // rather than here.
                return base.HasValue && !this.ValueIsEmpty;
            }
        }

        /// <summary>
        /// Возвращает признак того, что значение пустое.
        /// </summary>
        protected virtual bool ValueIsEmpty
        {
            get { return this.IsEmptyValue(this.Value); }
        }
    
        /// <summary>
        /// Иницилализует новый экземпляр класса 
        /// <see cref="FieldViewModel{TValue}"/>.
        /// </summary>
        /// <param name="mainThreadDispatcher">
        /// Диспетчер основного потока пользовательского интерфейса.
        /// </param>
        /// <param name="objectTypeDefinitionRepository">
        /// Репозиторий описаний типов объектов.
        /// </param>
        /// <param name="imageProviders">
        /// Поставщики изображений для отображения в 
        /// пользовательском интерфейсе.
        /// </param>
        /// <param name="scriptEvaluatorFactory">
        /// Фабрика объектов выполнения скриптов.
        /// </param>
        protected FieldViewModel(
            IMainThreadDispatcher mainThreadDispatcher, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        /// <summary>
        /// Проверяет значение на пустотy.
        /// </summary>
        /// <param name="value">
        /// Проверяемое значение.
        /// </param>
        /// <returns>
        /// Признак, что значение является пустым.
        /// </returns>
        protected virtual bool IsEmptyValue(TValue value)
        {
            // For non-nullable value types this comparison is always false, so 0 or false never
            // counts as empty unless a subclass overrides it.
            return value == null;
        }

        /// <summary>
        /// Получает значение поля.
        /// </summary>
        /// <returns>
        /// Значение поля.
        /// </returns>
        protected virtual TValue GetValue()
        {
            if (this.Field == null)
            {
                // With no bound field this yields null for reference types and, for example, 0 for
                // int.
                return default(TValue);
            }

            return this.Field.GetValue<TValue>();
        }

        /// <summary>
        /// Задает значение поля.
        /// </summary>
        /// <param name="value">
        /// Устанавливаемое значение поля.
        /// </param>
        protected virtual void SetValue(TValue value)
        {
            if (this.Field == null)
            {
                // With no bound field the assignment is silently dropped.
                return;
            }

            // Writes only when the new value differs from the stored one, so assigning the current
            // value leaves the field untouched. object.Equals treats two nulls as equal and
            // compares value types by boxed value, so 5 assigned over 5 does nothing.
            if (!object.Equals(this.Field.GetValue<TValue>(), value))
            {
                this.Field.SetValue(value);
            }
        }
    }
}
