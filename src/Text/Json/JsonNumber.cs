/*
 * Wraps one decimal as an immutable JSON node, the type the parser creates for every number. The
 * cast and the IConvertible members read that decimal, so converting follows decimal's rules,
 * including its range checks: a value too large for the target type throws OverflowException.
 */
using System;
using System.Globalization;

namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Every JSON number is held as a decimal. The IConvertible members hand each call to that
    /// decimal, so Convert works on the node itself.
    /// </summary>
    public class JsonNumber : IJsonValue, IConvertible
    {
        private readonly decimal _value;

        public JsonValueType ValueType => JsonValueType.Number;

        public JsonNumber(decimal value)
        {
            _value = value;
        }

        /// <summary>
        /// A null node throws NullReferenceException here.
        /// </summary>
        public static explicit operator decimal(JsonNumber jsonNumber) => jsonNumber._value;

        /// <summary>
        /// The invariant culture keeps '.' as the separator whatever the current culture, and
        /// decimal keeps the scale it was parsed with, so 1.50 prints as "1.50".
        /// </summary>
        public override string ToString() => _value.ToString(CultureInfo.InvariantCulture);

        private IConvertible Value => _value;

        public TypeCode GetTypeCode() => Value.GetTypeCode();
        public bool ToBoolean(IFormatProvider provider) => Value.ToBoolean(provider);
        public byte ToByte(IFormatProvider provider) => Value.ToByte(provider);
        /// <summary>
        /// Decimal has no char or DateTime conversion, so this member and the next throw
        /// InvalidCastException.
        /// </summary>
        public char ToChar(IFormatProvider provider) => Value.ToChar(provider);
        public DateTime ToDateTime(IFormatProvider provider) => Value.ToDateTime(provider);
        public decimal ToDecimal(IFormatProvider provider) => Value.ToDecimal(provider);
        public double ToDouble(IFormatProvider provider) => Value.ToDouble(provider);
        public short ToInt16(IFormatProvider provider) => Value.ToInt16(provider);
        /// <summary>
        /// Fractions are rounded to the nearest integer with ties to even, so 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        public int ToInt32(IFormatProvider provider) => Value.ToInt32(provider);
        public long ToInt64(IFormatProvider provider) => Value.ToInt64(provider);
        public sbyte ToSByte(IFormatProvider provider) => Value.ToSByte(provider);
        public float ToSingle(IFormatProvider provider) => Value.ToSingle(provider);
        public string ToString(IFormatProvider provider) => Value.ToString(provider);
        public object ToType(Type conversionType, IFormatProvider provider) => Value.ToType(conversionType, provider);
        public ushort ToUInt16(IFormatProvider provider) => Value.ToUInt16(provider);
        public uint ToUInt32(IFormatProvider provider) => Value.ToUInt32(provider);
        public ulong ToUInt64(IFormatProvider provider) => Value.ToUInt64(provider);
    }
}
