/*
 * Turns JSON text into the node types by recursive descent over one TextReader. ReadValue starts
 * the descent. ReadAnyValue peeks at the first non-whitespace character to pick ReadObject,
 * ReadArray, ReadString, ReadNumber or a literal, and objects and arrays call back into
 * ReadAnyValue for each member, so the call depth follows the nesting of the text. Every method
 * consumes the same reader in order, so a parser reads one text from wherever the reader stands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using WELTERIA.Core.IO;

namespace WELTERIA.Core.Text.Json
{
    /// <summary>
    /// Reads JSON text into the IJsonValue nodes, with a JSON null read as null. Text that stops
    /// inside a value throws EndOfStreamException; any other malformed text throws
    /// FormatException naming what was found.
    /// </summary>
    public class JsonParser
    {
        private readonly TextReader _reader;

        public JsonParser(string jsonString)
            : this(new StringReader(jsonString))
        { }

        public JsonParser(TextReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// The stream is decoded with the given encoding whatever its byte order mark says.
        /// </summary>
        public JsonParser(Stream stream, Encoding encoding)
            : this(new StreamReader(stream, encoding, false))
        { }

        /// <summary>
        /// Reads one value, which must make up the rest of the text; only whitespace may follow.
        /// </summary>
        public IJsonValue ReadValue()
        {
            var value = ReadAnyValue();
            // Only whitespace may remain after the value, so "1 2" throws FormatException on the
            // '2'.
            _reader.SkipWhitespaces();
            if (_reader.NotEndOfText())
                throw new FormatException($"Unexpected '{(char)_reader.Peek()}' after the JSON value.");

            return value;
        }

        private IJsonValue ReadAnyValue()
        {
            _reader.SkipWhitespaces();
            // Empty or all-whitespace input ends here with end-of-stream rather than with a
            // FormatException.
            _reader.ExpectNonEndOfStream();

            // Peek leaves the character unread, so each branch reads its own opening character
            // again.
            var chr = (char)_reader.Peek();
            switch (chr)
            {
                case '{':
                    return ReadObject();

                case '[':
                    return ReadArray();

                case '"':
                    return new JsonString(ReadString());

                case 't':
                    // The word is checked letter by letter with no lookahead. "tru" at the end of
                    // the text throws end-of-stream and "trux" throws FormatException, while text
                    // after a full word, as in "truex", is left for the caller to reject.
                    ExpectWord("true");
                    return new JsonBoolean(true);

                case 'f':
                    ExpectWord("false");
                    return new JsonBoolean(false);

                case 'n':
                    ExpectWord("null");
                    // The JSON null has no node, so arrays and objects store it as a null item or
                    // field.
                    return null;

                default:
                    // A leading '+' or '.' is not a number start and falls through to the
                    // exception.
                    if (chr == '-' || IsDigit(chr))
                        return ReadNumber();

                    throw new FormatException($"Unexpected '{chr}' where a JSON value should start.");
            }
        }

        private JsonObject ReadObject()
        {
            Expect('{');
            var fields = new List<KeyValuePair<string, IJsonValue>>();
            // Checking for '}' first lets "{}" and "{ }" give an empty object.
            if (!SkipIfNext('}'))
            {
                do
                {
                    _reader.SkipWhitespaces();
                    var name = ReadString();
                    Expect(':');
                    // Every comma must be followed by a name, so a trailing comma as in {"a":1,}
                    // fails in ReadString with "Expected '"' but found '}'". Repeated names are
                    // passed on as they come, and JsonObject keeps the last value.
                    fields.Add(new KeyValuePair<string, IJsonValue>(name, ReadAnyValue()));
                }
                while (SkipIfNext(','));

                Expect('}');
            }

            return new JsonObject(fields);
        }

        private JsonArray ReadArray()
        {
            Expect('[');
            var items = new List<IJsonValue>();
            if (!SkipIfNext(']'))
            {
                do
                {
                    // For "[1,]" the value after the comma starts with ']', so ReadAnyValue throws
                    // FormatException.
                    items.Add(ReadAnyValue());
                }
                while (SkipIfNext(','));

                Expect(']');
            }

            return new JsonArray(items);
        }

        private string ReadString()
        {
            Expect('"');
            var sb = new StringBuilder();
            while (true)
            {
                var chr = ReadChar();
                if (chr == '"')
                    return sb.ToString();

                // Raw characters below U+0020, such as a line break, must be escaped.
                if (chr < ' ')
                    throw new FormatException($"Unescaped control character U+{(int)chr:X4} in a JSON string.");

                if (chr != '\\')
                {
                    sb.Append(chr);
                    continue;
                }

                chr = ReadChar();
                switch (chr)
                {
                    case '"':
                    case '\\':
                    case '/':
                        sb.Append(chr);
                        break;

                    case 'b':
                        sb.Append('\b');
                        break;

                    case 'f':
                        sb.Append('\f');
                        break;

                    case 'n':
                        sb.Append('\n');
                        break;

                    case 'r':
                        sb.Append('\r');
                        break;

                    case 't':
                        sb.Append('\t');
                        break;

                    case 'u':
                        var hex = new string(new[] { ReadChar(), ReadChar(), ReadChar(), ReadChar() });
                        if (!int.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var code))
                            throw new FormatException($"Invalid escape '\\u{hex}' in a JSON string.");
                        sb.Append((char)code);
                        break;

                    default:
                        throw new FormatException($"Invalid escape '\\{chr}' in a JSON string.");
                }
            }
        }

        /// <summary>
        /// Follows JSON's number form: an optional minus, digits, an optional fraction and an
        /// optional exponent. The text is parsed as a decimal in the invariant culture.
        /// </summary>
        private JsonNumber ReadNumber()
        {
            var sb = new StringBuilder();
            // For "-1.5e2" the minus sign, the digits, the fraction and the exponent are gathered
            // in turn into the same "-1.5e2".
            if (_reader.Peek() == '-')
                sb.Append(ReadChar());

            ReadDigits(sb);

            if (_reader.Peek() == '.')
            {
                sb.Append(ReadChar());
                ReadDigits(sb);
            }

            if (_reader.Peek() == 'e' || _reader.Peek() == 'E')
            {
                sb.Append(ReadChar());
                if (_reader.Peek() == '+' || _reader.Peek() == '-')
                    sb.Append(ReadChar());

                ReadDigits(sb);
            }

            // decimal.Parse then gives -150; an exponent beyond decimal's range, such as 1e400,
            // throws OverflowException.
            return new JsonNumber(decimal.Parse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        private void ReadDigits(StringBuilder sb)
        {
            // At least one digit is required, so "-", "1." and "1e" fail at the end of the text
            // and "-x" fails on the 'x'.
            _reader.ExpectNonEndOfStream();
            if (!IsDigit((char)_reader.Peek()))
                throw new FormatException($"Expected a digit but found '{(char)_reader.Peek()}'.");

            while (_reader.NotEndOfText() && IsDigit((char)_reader.Peek()))
                sb.Append(ReadChar());
        }

        private static bool IsDigit(char chr) => chr >= '0' && chr <= '9';

        private char ReadChar()
        {
            _reader.ExpectNonEndOfStream();
            // The end check runs first, so the -1 that Read returns at the end of the text never
            // becomes a char.
            return (char)_reader.Read();
        }

        private void Expect(char expected)
        {
            // Skipping whitespace first lets punctuation such as ':' and ']' be surrounded by
            // spaces.
            _reader.SkipWhitespaces();
            var chr = ReadChar();
            if (chr != expected)
                throw new FormatException($"Expected '{expected}' but found '{chr}'.");
        }

        private void ExpectWord(string word)
        {
            foreach (var expected in word)
            {
                var chr = ReadChar();
                if (chr != expected)
                    throw new FormatException($"Expected '{word}' but found '{chr}'.");
            }
        }

        /// <summary>
        /// Reads the next non-whitespace character only when it is the one given.
        /// </summary>
        private bool SkipIfNext(char chr)
        {
            _reader.SkipWhitespaces();
            // At the end of the text Peek gives -1, which matches no char, so the caller's next
            // Expect reports the end.
            if (_reader.Peek() != chr)
                return false;

            _reader.Read();
            return true;
        }
    }
}
