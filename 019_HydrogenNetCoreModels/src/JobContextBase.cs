/*
 * Holds a typed key-value store for job contexts. Each value is kept with the type it was added
 * as, and is read back only under that same type.
 */
using System;
using System.Collections.Generic;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    public class JobContextBase : IJobContext
    {
        internal Dictionary<string, Tuple<Type, object>> mData = new Dictionary<string, Tuple<Type, object>>();

        public JobContextBase()
        {
            this.JobContextType = JobContexts.BaseContext;
        }

        public JobContexts JobContextType { get; set; }

        public Dictionary<string, Tuple<Type, object>> Data
        {
            get { return mData; }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an absent name. The type check is exact: a
        /// string added as Add("x", "a") yields null from GetValue&lt;object&gt;("x"), not the
        /// string.
        /// </summary>
        public T GetValue<T>(string name)
        {
            var tuple = this.mData[name];
            T obj = default(T);
            if (tuple.Item1 == typeof(T))
            {
                obj = (T)tuple.Item2;
            }

            return obj;
        }

        /// <summary>
        /// An existing key is never overwritten; a second Add under the same name returns false and
        /// keeps the first value.
        /// </summary>
        public bool Add<T>(string name, T item)
        {
            var retVal = false;
            if (!this.mData.ContainsKey(name))
            {
                // typeof(T) is the compile-time type given at the call, not the runtime type of
                // item.
                this.mData[name] = new Tuple<Type, object>(typeof(T), item);
                retVal = true;
            }

            return retVal;
        }
    }
}
