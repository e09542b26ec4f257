/*
 * Fills a new data object's auto-number field with a value generated by the backend. This happens
 * only when the feature set makes auto-numbering available and the object's type definition both
 * enables it and names a non-blank field. The value is written only if the field carries some
 * right and the backend returns a number.
 */
using System;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
    public class AutoNumberInitializer : IDataObjectInitializer
    {
        private readonly IBackend _backend;

        private readonly IFeatureSet _featureSet;

        public AutoNumberInitializer(IBackend backend, IFeatureSet featureSet)
        {
            _backend = backend;
            _featureSet = featureSet;
        }

        public async Task InitializeDataObjectAsync(ICoreDataObject coreDataObject,
            IDataObjectInitializationParameters initializationParameters)
        {
            if (_featureSet.AutoNumberGeneration.IsAvailable)
            {
                var objectDefinition = coreDataObject.ObjectTypeDefinition;
                if (objectDefinition.IsAutoNumberEnabled &&
                    !string.IsNullOrWhiteSpace(objectDefinition.AutoNumberField))
                {
                    // Any BackendException thrown inside this block is caught and ignored, so
                    // initialization carries on and the field keeps its prior value.
                    try
                    {
                        var field = coreDataObject[objectDefinition.AutoNumberField];

                        // A field whose right is NoRight or lower is left untouched, and no number
                        // is requested for it.
                        if (field.Right > FieldRight.NoRight)
                        {
                            var newAutoNumber =
                                await
                                    _backend.GenerateAutoNumber(coreDataObject.ObjectType.Name,
                                        objectDefinition.AutoNumberField);

                            // A null result from the backend leaves the field unchanged.
                            if (newAutoNumber != null)
                            {
                                field.SetValue(newAutoNumber.Value);
                            }
                        }
                    }
                    catch (BackendException)
                    {
                    }
                }
            }
        }
    }
}
