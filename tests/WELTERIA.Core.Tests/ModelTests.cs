/*
 * Checks the inventory models: constructors with named optional arguments, JSON output from ToJson
 * (parsed here with Newtonsoft.Json), the multi-line ToString text, and value equality. Equality
 * and hashing compare the data members but not DeviceId. A constructor given no value for a
 * required member throws InvalidDataException, and the message names the first missing member.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using WELTERIA.Core.Models;
using Xunit;
using OperatingSystem = WELTERIA.Core.Models.OperatingSystem;

namespace WELTERIA.Core.Tests
{
    public class ModelTests
    {
        [Fact]
        public void J15_InventoryModels()
        {
            var os = new OperatingSystem("Microsoft", "Windows", "Windows 11", OsArchicetureBits: "64", OsSku: "48");
            var osJson = JObject.Parse(os.ToJson());
            // OsLanguage was not given and is left out of the JSON, while ToString still lists it
            // with an empty value.
            Assert.Equal(new[] { "OsManufacturer", "OsFamily", "OsName", "OsArchicetureBits", "OsSku" }, osJson.Properties().Select(p => p.Name));
            Assert.Contains("  OsLanguage: \n  OsArchicetureBits: 64\n", os.ToString());
            var osCopy = new OperatingSystem("Microsoft", "Windows", "Windows 11", OsArchicetureBits: "64", OsSku: "48");
            Assert.True(os == osCopy && os.Equals((object)osCopy) && os.GetHashCode() == osCopy.GetHashCode());
            // Changing one member after construction breaks equality, so equality reads the
            // current values.
            osCopy.OsSku = "4";
            Assert.True(os != osCopy);

            var software = new Software("Vendor", "Tool", "1.0", SoftwareCode: "code") { DeviceId = "dev-1" };
            var softwareJson = JObject.Parse(software.ToJson());
            // DeviceId is set but missing from the JSON, even though ToString lists it first.
            Assert.Equal(new[] { "Publisher", "DiscoveredProduct", "DiscoveredVersion", "SoftwareCode" }, softwareJson.Properties().Select(p => p.Name));
            Assert.StartsWith("class Software {\n  DeviceId: dev-1\n  Publisher: Vendor\n", software.ToString());

            var user = new User("u-1", AdEnabled: false, AdLogonCount: 3);
            // Id is written under the lowercase key "id".
            Assert.Equal("{\"id\":\"u-1\",\"AdEnabled\":false,\"AdLogonCount\":3}", JObject.Parse(user.ToJson()).ToString(Newtonsoft.Json.Formatting.None));
            Assert.Contains("  AdEnabled: False\n  AdLogonCount: 3\n", user.ToString());
            Assert.True(user == new User("u-1", AdEnabled: false, AdLogonCount: 3));
            // Leaving AdEnabled out makes the two users unequal.
            Assert.True(user != new User("u-1", AdLogonCount: 3));
        }

        [Fact]
        public void EqualityIgnoresDeviceIdAndHandlesNull()
        {
            var a = new Software("Vendor", "Tool", "1.0") { DeviceId = "dev-1" };
            var b = new Software("Vendor", "Tool", "1.0") { DeviceId = "dev-2" };
            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a == null);
            Assert.True((Software)null == null);
            Assert.False(a.Equals((Software)null));
            // The Id comparison is case-sensitive.
            Assert.False(new User("u") == new User("U"));
        }

        [Fact]
        public void MissingRequiredValueNamesTheFirst()
        {
            // Several required values are missing here, and the message names Publisher, so it is
            // checked before the others.
            Assert.Equal("Publisher is a required property for Software and cannot be null",
                Assert.Throws<InvalidDataException>(() => new Software(DiscoveredProduct: "p")).Message);
            Assert.Contains("OsFamily is a required property", Assert.Throws<InvalidDataException>(() => new OperatingSystem("m")).Message);
            Assert.Contains("OsArchicetureBits is a required property", Assert.Throws<InvalidDataException>(() => new OperatingSystem("m", "f", "n")).Message);
            Assert.Contains("Id is a required property for User", Assert.Throws<InvalidDataException>(() => new User(AdLogonCount: 1)).Message);
        }
    }
}
