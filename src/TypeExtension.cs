/*
 * Classifies types by nullability. IsNullable is true for string and int? but false for int.
 * TryGetNullableUnderlyingType gives int for int?, and false with null for both int and string.
 */
using System;

namespace WELTERIA.Core
{
    public static class TypeExtension
    {
        public static bool IsNullable(this Type type)
        {
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        public static bool TryGetNullableUnderlyingType(this Type type, out Type nullableUnderlyingType)
        {
            if (type.IsValueType)
            {
                nullableUnderlyingType = Nullable.GetUnderlyingType(type);
                return nullableUnderlyingType != null;
            }

            nullableUnderlyingType = null;
            return false;
        }
    }
}
