/*
 * Helpers over TextReader that use Peek, which returns a negative value at the end of text, to
 * test for that end, to throw EndOfStreamException there, and to skip whitespace without consuming
 * the next non-whitespace character.
 */
using System;
using System.IO;

namespace WELTERIA.Core.IO
{
    public static class TextReaderExtension
    {
        public static bool IsEndOfText(this TextReader reader) => reader.Peek() < 0;
        public static bool NotEndOfText(this TextReader reader) => reader.Peek() >= 0;

        public static void ExpectNonEndOfStream(this TextReader reader)
        {
            if (reader.IsEndOfText())
                throw new EndOfStreamException("Unexpected end-of-stream.");
        }

        public static void SkipWhitespaces(this TextReader reader)
        {
            while (reader.NotEndOfText() && char.IsWhiteSpace((char)reader.Peek()))
                reader.Read();
        }
    }
}
