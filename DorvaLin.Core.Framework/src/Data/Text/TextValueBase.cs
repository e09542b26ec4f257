namespace DorvaLin.Core.Framework.Data.Text
{
    using System.Threading.Tasks;
    using Content;
    using FieldHandler;
    using DorvaLin.Core.DSL.Model.Data;
    using DorvaLin.Core.Framework.Data.ValueType;
    using LorleRix.Backend.Services.Text;
    using LorleRix.DomainEntity;

    /// <summary>
    /// Abstraktion der Implementierungen der <cref name="ITextValue"/>-Schnittstelle.
    /// </summary>
    internal abstract class TextValueBase : ITextValue, IComplexValue
    {
        /// <summary>
        /// A maximum length equal to int.MaxValue is treated like no limit.
        /// </summary>
        private const int LENGTH_UNLIMITED = int.MaxValue;
        
        /// <see cref="ITextValue.MaxLength"/>
        public abstract int? MaxLength { get; }

        /// <see cref="ITextValue.HasValue"/>
        public abstract bool HasValue { get; }

        /// <see cref="ITextValue.UnformattedText"/>
        public abstract string UnformattedText { get; set; }

        /// <see cref="ITextValue.Problem"/>
        public abstract TextFieldProblem? Problem { get; }

        /// <see cref="ITextValue.GetContentAsync"/>
        public abstract Task<ITextFieldContent> GetContentAsync();
        
        /// <see cref="ITextValue.SetContentAsync"/>
        public abstract Task SetContentAsync(ITextFieldContent content);
        
        /// <summary>
        /// Liefert das Quell-Felds dieses <cref name="ITextValue"/>s.
        /// </summary>
        protected ICoreField SourceField { get; }
        
        /// <summary>
        /// Liefert das Core-DataObject des <see cref="SourceField"/>.
        /// </summary>
        protected ICoreDataObject CoreDataObject => SourceField.CoreDataObject;

        /// <summary>
        /// Liefert die Beschreibung des Feldes.
        /// </summary>
        protected TextFieldDescription Description { get; }

        /// <see cref="ITextValue.Formatted"/>
        public bool Formatted => Description?.Formatted ?? false;

        /// <see cref="ITextValue.TimestampAllowed"/>
        public bool TimestampAllowed => IsTimestampAllowed();

        /// <see cref="ITextValue.Editable"/>
        public virtual bool Editable => CoreDataObject.IsEditingObject && !Description.ReadOnly;

        /// <see cref="ITextValue.ContentChanged"/>
        public event TextValueContentChangedEventHandler ContentChanged;

        /// <param name="sourceField">Quell-Feld dieses <cref name="ITextValue"/>s</param>
        /// <param name="description">Beschreibung des Feldes</param>
        protected TextValueBase(
            ICoreField sourceField,
            TextFieldDescription description)
        {
            SourceField = sourceField;
            Description = description;
        }
        
        /// <see cref="IComplexValue.CopyTo"/>
        /// <remarks>
        /// Dieser Wert kann wegen des Problems, dass der UIDataContext den UIDataContext-Modified-State nicht
        /// zurückstellt nicht kopiert werden.
        /// </remarks>
        public void CopyTo(IFieldHandlerField targetField)
        {
        }

        /// <summary>
        /// Ermittelt die maximalle Textlänge des Feldes.
        /// </summary>
        protected int? GetFieldMaxLength(ICoreField coreField)
        {
            // Returns null both when no definition or length exists and when it is the unlimited
            // marker, so callers only see real limits.
            if (coreField.Definition?.MaximumLength == null ||
                coreField.Definition.MaximumLength == LENGTH_UNLIMITED)
            {
                return null;
            }

            return coreField.Definition.MaximumLength;
        }

        /// <summary>
        /// Ermittelt den unformattierter Wert (Text) eines Feldes.
        /// </summary>
        /// <remarks>
        /// Im Unterschied zu <see cref="ITextValue.UnformattedText"/>, wird hier immer der Wert von nicht
        /// deklarierten Feldern (die sogenannten dynamic undefined fields) gelesen.
        /// </remarks>
        protected string GetFieldValue(ICoreField coreField)
        {
            return coreField.GetValue<string>();
        }

        /// <summary>
        /// Setzt den unformattierter Wert (Text) eines Feldes.
        /// </summary>
        /// <remarks>
        /// Im Unterschied zu <see cref="ITextValue.UnformattedText"/>, wird hier immer der Wert von nicht
        /// deklarierten Feldern (die sogenannten dynamic undefined fields) geschrieben.
        /// </remarks>
        protected void SetFieldValue(ICoreField coreField, string value)
        {
            // Writes are skipped for fields without any right (NoRight), without any error.
            if (coreField.Right > FieldRight.NoRight)
            {
                coreField.SetValue(value);
            }
        }

        /// <summary>
        /// Triggert das <cref name="ContentChanged"/>-Event.
        /// </summary>
        /// <param name="content">Neuer Inhalt</param>
        protected void TriggerContentChanged(ITextFieldContent content)
        {
            // The new content is known, so listeners get it directly without a reload.
            ContentChanged?.Invoke(this, TextValueContentChangedEventArgs.CreateFromNewContent(content));
        }

        /// <summary>
        /// Triggert das <cref name="ContentChanged"/>-Event.
        /// </summary>
        protected void TriggerContentChanged()
        {
            // Listeners get a function instead of content; each call of GetNewContentAsync reads
            // again through GetContentAsync.
            ContentChanged?.Invoke(this, TextValueContentChangedEventArgs.CreateFromFunc(GetContentAsync));
        }

        private bool IsTimestampAllowed()
        {
            // An override in the description wins over the field definition, even when it is
            // false.
            if (Description?.TimestampAllowedOverride != null)
            {
                return Description.TimestampAllowedOverride.Value;
            }

            // Without a description override or field definition, timestamps are not allowed.
            return SourceField?.Definition?.IsTimeStampAllowed ?? false;
        }
    }
}
