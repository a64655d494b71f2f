/*
 * Declares two internal attributes that hold nullability data as bytes. NullableAttribute keeps an
 * array of flags, and NullableContextAttribute keeps one default flag. Neither attribute may be
 * applied twice or inherited.
 */
namespace System.Runtime.CompilerServices
{
    //https://github.com/dotnet/roslyn/blob/master/docs/features/nullable-metadata.md

    /// <summary>
    /// Indicates the nullability of value and reference types.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// The single-byte constructor wraps its value in a one-element array, so readers always
        /// index the array. The array constructor stores the caller's array as given.
        /// </summary>
        public readonly byte[] NullableFlags;
        public NullableAttribute(byte nullableFlags)
        {
            NullableFlags = new[] { nullableFlags };
        }
        public NullableAttribute(byte[] nullableFlags)
        {
            NullableFlags = nullableFlags;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Specifies the default nullable flag for types in metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Holds the default flag exactly as passed to the constructor.
        /// </summary>
        public readonly byte Flag;
        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
