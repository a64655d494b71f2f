/*
 * Reflection helpers that gather public instance properties and methods, including those inherited
 * through base interfaces, which GetProperties and GetMethods leave out when called on an
 * interface. Both gathering methods walk the interface graph breadth first; the single-member
 * lookups build on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Avail.Sync.Extensions
{
    public static class TypeExtensions
    {
        public static PropertyInfo[] GetPublicProperties(this Type type)
        {
            if (type.IsInterface)
            {
                var propertyInfos = new List<PropertyInfo>();

                // considered keeps an interface reached along more than one inheritance path from
                // being visited twice.
                var considered = new List<Type>();
                var queue = new Queue<Type>();
                considered.Add(type);
                queue.Enqueue(type);

                while (queue.Count > 0)
                {
                    var subType = queue.Dequeue();

                    foreach (var subInterface in subType.GetInterfaces())
                    {
                        if (considered.Contains(subInterface)) continue;

                        considered.Add(subInterface);
                        queue.Enqueue(subInterface);
                    }

                    var typeProperties = subType.GetProperties(
                        BindingFlags.FlattenHierarchy
                        | BindingFlags.Public | BindingFlags.Instance).Where(x => !propertyInfos.Contains(x));

                    // Inserting at the front places each later-visited base interface's members
                    // before earlier ones: for IA deriving from IB, the result lists IB's members,
                    // then IA's.
                    propertyInfos.InsertRange(0, typeProperties);
                }

                return propertyInfos.ToArray();
            }

            return type.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
        }

        public static PropertyInfo GetPublicProperty(this Type type, string propertyName)
        {
            // Single needs exactly one match; no match, or the same name declared on two
            // interfaces, throws InvalidOperationException.
            return type.GetPublicProperties()
                       .Single(x => x.Name == propertyName);
        }

		public static MethodInfo[] GetPublicMethods(this Type type)
		{
			if (type.IsInterface)
			{
				var propertyInfos = new List<MethodInfo>();

				var considered = new List<Type>();
				var queue = new Queue<Type>();
				considered.Add(type);
				queue.Enqueue(type);

				while (queue.Count > 0)
				{
					var subType = queue.Dequeue();

					foreach (var subInterface in subType.GetInterfaces())
					{
						if (considered.Contains(subInterface)) continue;

						considered.Add(subInterface);
						queue.Enqueue(subInterface);
					}

					var typeProperties = subType.GetMethods(
						BindingFlags.FlattenHierarchy
						| BindingFlags.Public | BindingFlags.Instance).Where(x => !propertyInfos.Contains(x));

					propertyInfos.InsertRange(0, typeProperties);
				}

				return propertyInfos.ToArray();
			}

			return type.GetMethods(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
		}

		public static MethodInfo GetPublicMethod(this Type type, string methodName)
		{
			// Overloaded names yield several matches, so Single throws for them as well.
			return type.GetPublicMethods().Single(x => x.Name == methodName);
		}

        public static object GetDefaultValue(this Type type)
        {
            // Value types get a boxed zero instance, e.g. typeof(int) gives 0; reference types
            // give null.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
