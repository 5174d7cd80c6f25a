/*
 * String-keyed store of boxed values; GetVar casts the stored value to T and gives default(T) for
 * an absent key.
 */
using System.Collections.Generic;

namespace Cydalor.Core.Utility
{
    [System.Serializable]
    public class VarDictionary : Dictionary<string, object>
    {
        public T GetVar<T>(string key)
        {
            if (ContainsKey(key))
            {
                // Throws InvalidCastException if the stored type differs from T.
                return (T)this[key];
            }
            return default(T);
        }

        public void SetVar<T>(string key, T value)
        {
            this[key] = value;
        }
    }
}
