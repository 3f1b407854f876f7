/*
 * A JSON value reports its kind through ValueType, and the enum lists five kinds with no null
 * kind.
 */
namespace WELTERIA.Core.Text.Json
{
	public interface IJsonValue
	{
		JsonValueType ValueType { get; }
	}

	public enum JsonValueType
	{
		Object,
		Array,
		String,
		Number,
		Boolean
	}
}
