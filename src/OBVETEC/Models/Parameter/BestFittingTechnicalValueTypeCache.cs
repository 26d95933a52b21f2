/*
 * Caches, per parameter list, the best-fitting technical value type that
 * ParameterValueConvert.GetBestFittingTechnicalType computes, using the shared base class.
 */
namespace Vector.OBVETEC.Models.Parameter
{
    using Vector.OBVETEC.Models.Parameter.Entities;

    internal class BestFittingTechnicalValueTypeCache : BestFittingTypeCache<EnumTechnicalParameterValueType>
    {
        public BestFittingTechnicalValueTypeCache()
            : base(ParameterValueConvert.GetBestFittingTechnicalType)
        {
        }
    }
}
