/*
 * Exercises the JSON layer from end to end. It parses text, readers and UTF-8 streams into a tree
 * of JsonObject, JsonArray, JsonString, JsonNumber and JsonBoolean values, maps that tree onto
 * typed objects and scalars, writes objects back to text, and reads members with fallback
 * defaults. The error tests separate two cases: input that is cut off must raise
 * EndOfStreamException, and input that breaks the grammar must raise FormatException. Writing is
 * checked under a culture with swapped decimal and group separators, so the output must not depend
 * on the current culture. Each test builds its own inputs; the one that changes the thread culture
 * puts it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using WELTERIA.Core.Text.Json;
using Xunit;

namespace WELTERIA.Core.Tests
{
    public class JsonTests
    {
        public enum Color { Red, Green, Blue }

        /// <summary>
        /// Mapping target with one of each kind of member the mapper fills: a member renamed
        /// through JsonProperty, nullables with and without an initial value, an enum, a list, an
        /// array, three dictionary shapes, a raw IJsonValue, an object-valued dictionary, a
        /// computed get-only property and a public field.
        /// </summary>
        public class Target
        {
            public string Name { get; set; }
            [JsonProperty("years")]
            public int Age { get; set; }
            public int? Count { get; set; }
            /// <summary>
            /// Starts at 7 and has no key in the J02 input, so it shows that members missing from
            /// the JSON keep their initial value.
            /// </summary>
            public int? Kept { get; set; } = 7;
            /// <summary>
            /// Starts non-null and gets an explicit null in J02, so a JSON null must overwrite the
            /// value rather than be skipped.
            /// </summary>
            public string Cleared { get; set; } = "set";
            public Color Color { get; set; }
            public List<int> List { get; set; }
            public string[] Array { get; set; }
            public Dictionary<string, decimal> Map { get; set; }
            public Dictionary<int, string> Pairs { get; set; }
            public Dictionary<string, bool> KeyValues { get; set; }
            /// <summary>
            /// Receives the JSON subtree unconverted; J02 checks it by writing it back to text.
            /// </summary>
            public IJsonValue Raw { get; set; }
            /// <summary>
            /// J02 asserts that object and array values arrive here as IJsonValue, while a JSON
            /// string arrives as a plain string.
            /// </summary>
            public Dictionary<string, object> Any { get; set; }
            /// <summary>
            /// Get-only, yet J02 sends an "upper" key, so the mapper must pass over members it
            /// cannot set instead of failing.
            /// </summary>
            public string Upper => Name?.ToUpperInvariant();
            /// <summary>
            /// A field rather than a property; J02 shows that fields are filled too.
            /// </summary>
            public string Field;
        }

        [Fact]
        public void J01_ParsesJsonFromStringReaderAndUtf8File()
        {
            // One document with every escape form (quote, backslash, slash, the short control
            // escapes, hex escapes in lower and upper case), numbers with sign, fraction and
            // exponents in both letter cases and with both signs, both booleans, null and an empty
            // object. It is padded with whitespace that the parser must skip. Example: 12.25E-1 is
            // 12.25 / 10 = 1.225.
            const string text = " {\"s\":\"a\\\"\\\\\\/\\b\\f\\n\\r\\t\\u00e9\\u20AC\",\"n\":[-1.5e2,0,12.25E-1,3e+1],\"t\":true,\"f\":false,\"z\":null,\"o\":{ }} ";
            var path = Path.GetTempFileName();
            // Written with a UTF-8 byte-order mark, so reading from a stream must recognise the
            // mark and skip it.
            File.WriteAllText(path, text, new UTF8Encoding(true));
            IJsonValue fromFile;
            using (var stream = File.OpenRead(path))
                fromFile = stream.DeserializeToJsonValue();
            // Deletion comes after the using block, so the file is no longer open.
            File.Delete(path);

            // All three entry points must produce the same tree.
            foreach (var value in new[] { text.DeserializeToJsonValue(), new StringReader(text).DeserializeToJsonValue(), fromFile })
            {
                var obj = Assert.IsType<JsonObject>(value);
                // The expected order follows the text, so JsonObject keeps insertion order.
                Assert.Equal(new[] { "s", "n", "t", "f", "z", "o" }, obj.FieldNames);
                Assert.Equal("a\"\\/\b\f\n\r\t\u00e9\u20ac", (string)(JsonString)obj["s"]);
                // -1.5e2 gives -150, 12.25E-1 gives 1.225 and 3e+1 gives 30; the values are
                // compared as decimals, which must match exactly.
                Assert.Equal(new[] { -150m, 0m, 1.225m, 30m }, ((JsonArray)obj["n"]).Select(n => (decimal)(JsonNumber)n));
                Assert.True((bool)(JsonBoolean)obj["t"]);
                Assert.False((bool)(JsonBoolean)obj["f"]);
                // A JSON null is stored as a present member with a C# null value, so TryGetValue
                // succeeds and still yields null.
                Assert.True(obj.TryGetValue("z", out var z));
                Assert.Null(z);
                Assert.Empty(((JsonObject)obj["o"]).FieldNames);
            }
        }

        /// <summary>
        /// Each input stops part-way through a token or structure: empty input, an unclosed object,
        /// array or string, a half escape, a short literal, a lone minus and an exponent with no
        /// digits. Running out of characters must surface as EndOfStreamException.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("{\"a\":1")]
        [InlineData("[1,")]
        [InlineData("\"abc")]
        [InlineData("\"\\u00")]
        [InlineData("tru")]
        [InlineData("-")]
        [InlineData("1e")]
        public void CutOffJsonThrowsEndOfStream(string text)
        {
            Assert.Throws<EndOfStreamException>(() => text.DeserializeToJsonValue());
        }

        /// <summary>
        /// Each input is complete but breaks the grammar: an unquoted key, a missing colon, a
        /// missing comma, a wrong literal, an unknown escape, a non-hex digit, a raw newline inside
        /// a string, no digit after the point, a leading plus, and content after a finished value,
        /// which shows the parser checks what follows the top-level value.
        /// </summary>
        [Theory]
        [InlineData("{a:1}")]
        [InlineData("{\"a\" 1}")]
        [InlineData("[1 2]")]
        [InlineData("nul1")]
        [InlineData("\"\\x\"")]
        [InlineData("\"\\u12G4\"")]
        [InlineData("\"a\nb\"")]
        [InlineData("1.e5")]
        [InlineData("+1")]
        [InlineData("{} x")]
        public void MalformedJsonThrowsFormat(string text)
        {
            Assert.Throws<FormatException>(() => text.DeserializeToJsonValue());
        }

        [Fact]
        public void J02_MapsJsonOntoTypedObject()
        {
            // Keys differ from member names in case ("NAME", "count"), so matching ignores case.
            // "years" reaches Age only through its JsonProperty name, "unknown" matches no member
            // and is ignored, and "color":2 maps by ordinal to Blue.
            var target = ("{\"NAME\":\"Ada\",\"years\":36,\"count\":null,\"cleared\":null,\"unknown\":1,\"color\":2,"
                + "\"list\":[1,2],\"array\":[\"x\",null],\"map\":{\"a\":1.5},\"pairs\":[[1,\"one\"],{\"Key\":2,\"Value\":\"two\"},5],"
                + "\"keyValues\":[{\"Key\":\"k\",\"Value\":true}],\"raw\":{\"deep\":[1]},\"field\":\"f\","
                + "\"any\":{\"o\":{\"a\":1},\"l\":[1],\"s\":\"x\"},\"upper\":\"ADA\"}").DeserializeTo<Target>();

            Assert.Equal("Ada", target.Name);
            Assert.Equal(36, target.Age);
            Assert.Null(target.Count);
            Assert.Equal(7, target.Kept);
            Assert.Null(target.Cleared);
            Assert.Equal(Color.Blue, target.Color);
            Assert.Equal(new List<int> { 1, 2 }, target.List);
            // A JSON null inside a string array stays a null element.
            Assert.Equal(new[] { "x", null }, target.Array);
            Assert.Equal(1.5m, target.Map["a"]);
            // The pairs input mixes two entry shapes, a two-element array and a Key/Value object.
            // The trailing 5 fits neither shape and is left out, as the two-entry result shows.
            Assert.Equal(new Dictionary<int, string> { [1] = "one", [2] = "two" }, target.Pairs);
            Assert.True(target.KeyValues["k"]);
            Assert.Equal("{\"deep\":[1]}", target.Raw.SerializeToString());
            Assert.Equal("f", target.Field);
            Assert.Equal("{\"a\":1}", ((IJsonValue)target.Any["o"]).SerializeToString());
            Assert.Equal("[1]", ((IJsonValue)target.Any["l"]).SerializeToString());
            Assert.Equal("x", target.Any["s"]);
        }

        [Fact]
        public void MapsScalarTargetsAndRejectsOutOfRangeNumbers()
        {
            // Enums map from their ordinal, nullable targets take the bare value, and the quoted
            // "12" converts to int, so string-to-number conversion also applies to scalar targets.
            Assert.Equal(Color.Green, "1".DeserializeTo<Color>());
            Assert.Equal(5, "5".DeserializeTo<int?>());
            Assert.Equal(12, "\"12\"".DeserializeTo<int>());
            Assert.True("true".DeserializeTo<bool>());
            Assert.Null("null".DeserializeTo<Target>());
            // 300 is above byte's maximum of 255, and the mapper raises OverflowException instead
            // of truncating.
            Assert.Throws<OverflowException>(() => "300".DeserializeTo<byte>());
        }

        [Fact]
        public void MapsMessageRequestAndProtocolTypes()
        {
            var request = ("{\"SourceNodeId\":\"a\",\"TargetNodeId\":\"b\",\"Headers\":{\"type\":\"RPC\"},\"Content\":[1]}").DeserializeTo<MessageRequest>();
            Assert.Equal("a", request.SourceNodeId);
            Assert.Equal("b", request.TargetNodeId);
            Assert.Equal("RPC", request.Headers.GetMessageType());
            Assert.Equal("[1]", request.Content.SerializeToString());

            var signin = "{\"AuthKey\":\"k\",\"ClientEnvironmentInfo\":{\"os\":\"linux\"}}".DeserializeTo<SigninRequest>();
            Assert.Equal("k", signin.AuthKey);
            // ToString on a JsonString yields the bare text, without quotes.
            Assert.Equal("linux", signin.ClientEnvironmentInfo["os"].ToString());

            var node = ("{\"SubTenantRefs\":[\"t\"],\"ApplicationList\":[{\"AppId\":\"id\",\"AppName\":\"n\",\"AppTypes\":[\"x\"],\"AppState\":{\"on\":true}}]}").DeserializeTo<ClientNodeInfo>();
            Assert.Equal("t", node.SubTenantRefs.Single());
            var app = node.ApplicationList.Single();
            Assert.Equal(new[] { "id", "n", "x" }, new[] { app.AppId, app.AppName, app.AppTypes.Single() });
            Assert.Equal("{\"on\":true}", app.AppState.SerializeToString());

            var context = "{\"ContextId\":\"c\",\"ContextName\":\"n\",\"ContextTypes\":[\"t\"],\"ContextState\":3}".DeserializeTo<ClientAppContext>();
            Assert.Equal(new[] { "c", "n", "t", "3" }, new[] { context.ContextId, context.ContextName, context.ContextTypes.Single(), context.ContextState.ToString() });

            // 10000000000 is outside int range, so Length must be a long; ContentType is absent
            // from the input and comes back as an empty string rather than null.
            var attachment = "{\"StreamingId\":\"s\",\"Length\":10000000000,\"FileName\":\"f.txt\"}".DeserializeTo<AttachmentInfo>();
            Assert.Equal(10000000000L, attachment.Length);
            Assert.Equal(string.Empty, attachment.ContentType);

            var auth = "{\"AuthenticationId\":\"i\",\"AuthSessionId\":\"s\",\"AuthKey\":\"k\",\"MachineId\":\"m\"}".DeserializeTo<AuthenticationResult>();
            Assert.Equal(new[] { "i", "s", "k", "m" }, new[] { auth.AuthenticationId, auth.AuthSessionId, auth.AuthKey, auth.MachineId });

            var user = "{\"Id\":\"u\",\"EntityList\":[{\"Id\":\"e\",\"Name\":\"E\"}]}".DeserializeTo<UserInfo>();
            Assert.Equal("E", user.EntityList.Single().Name);
        }

        [Fact]
        public void J03_TurnsObjectsIntoJsonText()
        {
            var obj = new
            {
                Text = "q\"b\\s\n\t\u0001",
                Chr = 'c',
                List = new List<int> { 1, 2 },
                Map = new Dictionary<string, object> { ["k"] = true, ["n"] = null },
                When = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                Number = -2.5,
                User = new UserInfo { Id = "u" },
            };
            // The expected text fixes the writer's rules. Quote, backslash, newline and tab get
            // short escapes, and other control characters get four-digit hex escapes. A char
            // becomes a one-letter string, and the DateTime takes the round-trip form with seven
            // fraction digits and Z. A null dictionary value is written as null, and UserInfo
            // writes every property, with EntityList as [] because it was never filled.
            const string expected = "{\"Text\":\"q\\\"b\\\\s\\n\\t\\u0001\",\"Chr\":\"c\",\"List\":[1,2],\"Map\":{\"k\":true,\"n\":null},"
                + "\"When\":\"2026-01-02T03:04:05.0000000Z\",\"Number\":-2.5,"
                + "\"User\":{\"Id\":\"u\",\"Name\":null,\"Email\":null,\"ContactNumber\":null,\"EntityList\":[]}}";

            var culture = CultureInfo.CurrentCulture;
            // With the separators swapped, any culture-sensitive formatting or parsing would turn
            // -2.5 into "-2,5" or misread "1.5". The finally block restores the original culture
            // even when an assertion fails, because CurrentCulture belongs to the whole test
            // thread.
            CultureInfo.CurrentCulture = new CultureInfo(culture.Name) { NumberFormat = { NumberDecimalSeparator = ",", NumberGroupSeparator = "." } };
            try
            {
                // Three paths must agree: direct writing, writing through the value tree, and
                // parsing the expected text and writing it again.
                Assert.Equal(expected, obj.JsonSerializeToString());
                Assert.Equal(expected, obj.ToJsonValue().SerializeToString());
                Assert.Equal(expected, expected.DeserializeToJsonValue().SerializeToString());
                Assert.Equal(1.5m, "\"1.5\"".DeserializeTo<decimal>());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // A round trip of a UTC DateTime must keep both the instant and DateTimeKind.Utc.
            var when = obj.When.JsonSerializeToString().DeserializeTo<DateTime>();
            Assert.Equal((obj.When, DateTimeKind.Utc), (when, when.Kind));

            // Exceptions become objects with ExceptionType, Message and a nested InnerException
            // object, and that text must parse and write back unchanged.
            var error = (JsonObject)new InvalidOperationException("outer", new ArgumentException("inner")).ToJsonValue();
            Assert.Equal("System.InvalidOperationException", error["ExceptionType"].ToString());
            Assert.Equal("outer", error["Message"].ToString());
            Assert.Equal("inner", ((JsonObject)error["InnerException"])["Message"].ToString());
            Assert.Equal(error.SerializeToString(), error.SerializeToString().DeserializeToJsonValue().SerializeToString());
        }

        [Fact]
        public void UnknownTypeCodeBecomesNullInTreeButThrowsWhenWritten()
        {
            // DBNull gives different results on the two paths: building a tree yields null, while
            // direct writing throws JsonSerializeException.
            Assert.Null(DBNull.Value.ToJsonValue());
            Assert.Throws<JsonSerializeException>(() => DBNull.Value.JsonSerializeToString());
        }

        [Fact]
        public void J04_ReadsMembersWithDefaults()
        {
            var obj = (JsonObject)"{\"b\":true,\"s\":\"x\",\"d\":2.5,\"z\":null}".DeserializeToJsonValue();
            // A missing key returns the given default wrapped as a JSON value.
            Assert.Equal("dflt", obj.GetValueOrDefault("missing", "dflt").ToString());
            Assert.True((bool)(JsonBoolean)obj.GetValueOrDefault("b", false));
            // A member that is present but null wins over the default; only absent members fall
            // back.
            Assert.Null(obj.GetValueOrDefault("z", 1m));
            Assert.True(obj.TryGetBool("b", out var b) && b == true);
            Assert.True(obj.TryGetString("s", out var s) && s == "x");
            Assert.True(obj.TryGetDecimal("d", out var d) && d == 2.5m);
            // TryGetString accepts a null member and reports success, with s set to null.
            Assert.True(obj.TryGetString("z", out s) && s == null);
            // A string member is not read as a decimal, so TryGetDecimal fails for "s".
            Assert.False(obj.TryGetDecimal("s", out d));
            Assert.False(obj.TryGetBool("missing", out b));

            var arr = (JsonArray)"[true,\"x\",3,null]".DeserializeToJsonValue();
            // Indexes 9 and -1 lie outside the four-element array, so both fall back to the
            // default; TryGetDecimal at index 4 likewise returns false.
            Assert.Equal(9m, (decimal)(JsonNumber)arr.GetValueOrDefault(9, 9m));
            Assert.False((bool)(JsonBoolean)arr.GetValueOrDefault(-1, false));
            Assert.Equal("x", arr.GetValueOrDefault(1, "dflt").ToString());
            Assert.True(arr.TryGetBool(0, out b) && b == true);
            Assert.True(arr.TryGetDecimal(2, out d) && d == 3m);
            Assert.True(arr.TryGetString(3, out s) && s == null);
            // The value 3 at index 2 is a number, so TryGetString fails for it.
            Assert.False(arr.TryGetString(2, out s));
            Assert.False(arr.TryGetDecimal(4, out d));
        }
    }
}
