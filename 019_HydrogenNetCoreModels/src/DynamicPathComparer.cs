using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
	/// <summary>
	/// Two paths are equal when Vendor and Type match, whatever their Id or Path, so a set keeps
	/// one path per vendor and type.
	/// </summary>
	public class DynamicPathComparer : IEqualityComparer<AVAIL.Infrastructure.Interfaces.IDynamicPath>
	{
		public bool Equals(AVAIL.Infrastructure.Interfaces.IDynamicPath x, AVAIL.Infrastructure.Interfaces.IDynamicPath y)
		{
			//Check whether the compared objects reference the same data.
			if (Object.ReferenceEquals(x, y))
				return true;

			//Check whether any of the compared objects is null.
			if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
				return false;

			//Check whether the paths' vendor and type properties are equal.
			if (x.Vendor == y.Vendor && x.Type == y.Type)
				return true;

			return false;
		}

		/// <summary>
		/// Throws if Vendor or Type is null, even though Equals accepts nulls there.
		/// </summary>
		public int GetHashCode(AVAIL.Infrastructure.Interfaces.IDynamicPath obj) => obj.Vendor.GetHashCode() ^ obj.Type.GetHashCode();
	}
}
