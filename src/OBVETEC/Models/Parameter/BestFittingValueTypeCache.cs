/*
 * The same cache as the technical variant, but it fills entries with
 * ParameterValueConvert.GetBestFittingValueType.
 */
namespace Vector.OBVETEC.Models.Parameter
{
    using Vector.OBVETEC.Models.Parameter.Entities;

    internal class BestFittingValueTypeCache : BestFittingTypeCache<EnumParameterValueType>
    {
        public BestFittingValueTypeCache()
            : base(ParameterValueConvert.GetBestFittingValueType)
        {
        }
    }
}
