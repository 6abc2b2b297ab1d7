/*
 * Builds a SimplePool for an item type known only at run time, using reflection, and returns it
 * through ISimplePool.
 */
using System;

namespace Utility.PoolSystem
{
    public static class SimplePoolUtility
    {
        public static ISimplePool CreatePool(Type itemType)
        {
            return Activator.CreateInstance(typeof(SimplePool<>).MakeGenericType(new Type[] { itemType })) as ISimplePool;
        }
    }
}
