using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// A key and value pair with the number of times it occurs.
    /// </summary>
    public class ChannelParameter : IChannelParameter
    {
		//This is for the ModelBinder to instantiate 'ChannelParamter' model.
        [JsonConstructor]
        public ChannelParameter(string key, string value, int count)
		{
			Key = key;
			Value = value;
			Count = count;
		}

		public ChannelParameter(IParameter parameter, int count)
		{
			Key = parameter.Key;
			Value = parameter.Value;
			Count = count;
		}

        public virtual string Key { get; set; }

        public virtual string Value { get; set; }

        /// <summary>
        /// Private setter, but the comparer below can raise it on an instance during Equals.
        /// </summary>
        public virtual int Count { get; private set; }

		/// <summary>
		/// Equality is by Key and Value only; Count is ignored for matching.
		/// </summary>
		public class ChannelParameterComparer : IEqualityComparer<ChannelParameter>
		{
			public bool Equals(ChannelParameter x, ChannelParameter y)
			{
				// Null never equals anything, not even another null.
				if (x == null || y == null)
				{
					return false;
				}

				// Throws if x.Key or x.Value is null.
				if (x.Key.Equals(y.Key) && x.Value.Equals(y.Value))
				{
					//If a channel parameter's count is not populated, it assumes a zero value on Integers.
					//This is the case where x.Count is not instantiated and y.Count is (e.g., x.Count = 0 and y.Count = 2).
					x.Count = Math.Max(x.Count, y.Count);
					return true; //If the two channel parameters are the same but with a different Count value, x.Count will have the greatest possible value.
								 //Since they are the same channel parameter, it will be treated as duplicates, and only one of them will go to the output.
				}

				return false;
			}

			/// <summary>
			/// Throws on null Key or Value; equal pairs hash alike because XOR depends on both
			/// strings.
			/// </summary>
			public int GetHashCode(ChannelParameter obj) => obj.Key.GetHashCode() ^ obj.Value.GetHashCode();
		}
    }
}
