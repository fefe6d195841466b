/*
 * Pins down, with xUnit facts and theories, the rules that the app's static helpers keep when
 * configuration is saved, loaded and checked. Each test calls a helper directly, so no window or
 * page is built. Only the last test changes shared state: it points AppConfig.publicDocPath at a
 * new temporary folder before logging.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using StoreScanConfigurator;
using StoreScanConfigurator.App_Code;
using Xunit;
using static DataObjects;

namespace StoreScanConfigurator.Tests
{
    public class ConfigurationRulesTests
    {
        // Output.GenerateJson writes key "32" with AESCrypt, MainWindow.ProcessPayloadConfig reads it back.
        [Fact]
        public void PayloadPinSurvivesAesRoundTrip()
        {
            string cipher = AESCrypt.Encrypt("4821");

            // Checking that the cipher differs from the PIN catches an Encrypt that hands back its
            // input, which the round trip alone would pass.
            Assert.NotEqual("4821", cipher);
            Assert.Equal("4821", AESCrypt.Decrypt(cipher));
        }

        // Output.ValidateSettings checks the five network boxes of the Device and Store page this way.
        [Theory]
        [InlineData("DeviceIP", "256.1.1.1")]
        [InlineData("DefaultGateway", "10.0.0")]
        [InlineData("SubnetMask", "")]
        [InlineData("DNS1", "a.b.c.d")]
        [InlineData("DNS2", null)]
        public void ValidateNamesTheNetworkSettingWithABadAddress(string setting, string value)
        {
            // Out-of-range octets, too few parts, empty, non-numeric and null values all make
            // Validate return the setting's own name, and a good address returns null.
            Assert.Equal(setting, AppConfig.Validate(setting, value));
            Assert.Null(AppConfig.Validate(setting, "192.168.1.20"));
        }

        [Fact]
        public void ValidateLeavesOtherSettingsAlone()
        {
            // Settings outside the five network ones return null even for text that is not an
            // address.
            Assert.Null(AppConfig.Validate("StoreName", "not an address"));
        }

        // SlideEntry's preview passes the type name that Graphics put into the view icon's Tag.
        [Theory]
        [InlineData("Video", MediaType.Video)]
        [InlineData("VIDEO", MediaType.Video)]
        [InlineData("Image", MediaType.Image)]
        [InlineData(null, MediaType.Image)]
        [InlineData("gif", MediaType.Image)]
        public void MediaTypeComesFromItsNameInAnyCase(string text, MediaType expected)
        {
            // Names match in any case, and null or unknown names such as "gif" fall back to Image.
            Assert.Equal(expected, DataObjects.GetMediaTypeFromString(text));
        }

        // MainWindow.InitConfigFromFile reads a DeviceConfiguration.json this way.
        [Fact]
        public void DeviceConfigurationJsonKeepsDefaultsForMissingKeys()
        {
            DeviceConfig config = JsonConvert.DeserializeObject<DeviceConfig>("{\"StoreName\":\"Main St\"}");

            Assert.Equal("Main St", config.StoreName);
            // Keys missing from the JSON keep the class defaults, here 58 and None.
            Assert.Equal(58, config.PrintWidth);
            Assert.Equal(WebServiceOption.None, config.WebServiceOption);
            // A bare number maps to the enum member, so 2 reads as CustomDevelopment.
            Assert.Equal(WebServiceOption.CustomDevelopment,
                JsonConvert.DeserializeObject<DeviceConfig>("{\"WebServiceOption\":2}").WebServiceOption);
        }

        // MainWindow.ProcessPayloadConfig turns the payload's text values into flags and numbers.
        [Fact]
        public void PayloadTextConvertsWithFallbacks()
        {
            // "False" wins over the fallback true.
            Assert.False(GenericDataFunctions.ConvertStringToBool("False", true));
            Assert.True(GenericDataFunctions.ConvertStringToBool("yes", true));
            Assert.Equal(250, GenericDataFunctions.ConvertStringToInt32("250", 6000));
            // Text that is not a number, such as "abc", gives the fallback 6000.
            Assert.Equal(6000, GenericDataFunctions.ConvertStringToInt32("abc", 6000));
        }

        [Fact]
        public void HardwareAddressIsGroupedInPairsWhateverItsSeparators()
        {
            Assert.Equal("a1:b2:c3:d4:e5:f6", GenericDataFunctions.AddColonsToMacAddr("a1b2c3d4e5f6"));
            // Dashes are replaced, not kept beside the added colons.
            Assert.Equal("a1:b2:c3:d4:e5:f6", GenericDataFunctions.AddColonsToMacAddr("a1-b2-c3-d4-e5-f6"));
        }

        [Fact]
        public void LogExceptionAppendsUnderThePublicDocumentsFolder()
        {
            // The trailing separator is needed because the log path below is joined by plain
            // string concatenation.
            AppConfig.publicDocPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

            AppConfig.LogException(new InvalidOperationException("first"), "Export");
            AppConfig.LogException(new InvalidOperationException("second"));

            // Both calls append to one file, the first with the context "Export" and the second
            // without one.
            string log = File.ReadAllText(AppConfig.publicDocPath + @"logs\" + "exceptions.txt");
            Assert.Contains("Export", log);
            Assert.Contains("Message: first", log);
            Assert.Contains("Message: second", log);
        }
    }
}
