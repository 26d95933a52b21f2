/*
 * Remembers, per parameter list, a type value that a delegate fixed at construction computes from
 * that parameter's values. Callers first look up with TryGetBestFittingValueTypeFromCache, then
 * compute and store on a miss with CacheAndGetBestFittingValueType. InvalidateCache drops every
 * entry. All dictionary access is locked on the dictionary itself.
 */
namespace Vector.OBVETEC.Models.Parameter
{
    using System;
    using System.Collections.Generic;

    using Vector.OBVETEC.Models.Parameter.Entities;

    internal abstract class BestFittingTypeCache<T>
    {
        private readonly Func<IList<ParameterValue>, T> mGetValueType;
        private readonly Dictionary<IParameterList, T> mParameterValueTypes =
            new Dictionary<IParameterList, T>();

        protected BestFittingTypeCache(Func<IList<ParameterValue>, T> getValueType)
        {
            mGetValueType = getValueType;
        }

        internal void InvalidateCache()
        {
            lock (mParameterValueTypes)
            {
                mParameterValueTypes.Clear();
            }
        }

        internal bool TryGetBestFittingValueTypeFromCache(IParameterList parameter, out T valueType)
        {
            lock (mParameterValueTypes)
            {
                return mParameterValueTypes.TryGetValue(parameter, out valueType);
            }
        }

        internal T CacheAndGetBestFittingValueType(IParameterList parameter, IList<ParameterValue> values)
        {
            // Without a delegate nothing is computed or stored, and default(T) is returned.
            if (mGetValueType == null)
            {
                return default(T);
            }

            // This runs outside the lock, so two threads that miss on one parameter may both
            // compute it; the later write wins.
            T valueType = mGetValueType(values);

            lock (mParameterValueTypes)
            {
                // Indexer assignment overwrites an existing entry instead of throwing on a
                // duplicate key.
                mParameterValueTypes[parameter] = valueType;
            }

            return valueType;
        }
    }
}
