namespace WELTERIA.Core.Text
{
    /// <summary>
    /// Blank means null, empty or only whitespace.
    /// </summary>
    public static class StringExtension
    {
        public static bool IsBlank(this string value) => string.IsNullOrWhiteSpace(value);

        public static bool NotBlank(this string value) => !string.IsNullOrWhiteSpace(value);
    }
}
