/*
 * Defines the settings records that the program reads and writes as JSON through Newtonsoft.Json,
 * plus one helper that turns media type text into the MediaType enum. DeviceConfig holds
 * per-device identity, network, printer and local data file settings, and also the price lookup,
 * appearance and slideshow keys found in GlobalConfig. Both classes use the same JSON key names
 * for those shared keys, so one document can be read into either shape. CustomHeaderEntry and
 * SchedulePayload are small JSON records, and MediaObj is a plain record of one media item. The
 * classes share no state.
 */
using System;
using System.Collections.Generic;

public static class DataObjects
{
    /// <summary>
    /// Matches the text against each MediaType name, ignoring case, and returns the matching
    /// member. Null, empty or unmatched text falls back to Image, so the method never throws for
    /// unknown input. For example, "VIDEO" lowers to "video", matches the name at index 1, and
    /// yields Video, while "gif" matches nothing and yields Image.
    /// </summary>
    public static MediaType GetMediaTypeFromString(string type)
    {
        MediaType result = MediaType.Image;
        if (string.IsNullOrEmpty(type))
        {
            result = MediaType.Image;
        }
        else
        {
            // Enum.GetNames returns the names sorted by their underlying value, so the index i
            // lines up with the value only while members stay implicitly numbered 0, 1, 2 and so
            // on.
            string[] mediaTypeNames = Enum.GetNames(typeof(MediaType));
            int count = mediaTypeNames.Length;
            string name = null;
            for (int i = 0; i < count; i++)
            {
                name = mediaTypeNames[i];
                // Both sides are lowered before comparing, which makes "Image", "image" and
                // "IMAGE" equivalent.
                if (!string.IsNullOrEmpty(name) && name.ToLower() == type.ToLower())
                {
                    // Casting the loop index is correct only because of the consecutive numbering
                    // noted above; giving MediaType explicit or gapped values would map a name to
                    // the wrong member.
                    result = (MediaType)i;
                }
            }
            if (result == 0)
            {
                result = MediaType.Image;
            }
        }
        return result;
    }

    /// <summary>
    /// Serialized by Newtonsoft.Json, so a key missing from the JSON leaves its property at the
    /// value set when the object is built: null for strings and lists, false for bools, 0 for ints,
    /// and the initializer for PrintWidth.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class DeviceConfig
    {
        /// <summary>
        /// Without a string enum converter, Newtonsoft.Json writes this enum as its number, so
        /// reordering WebServiceOption members changes the meaning of stored configs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("WebServiceOption")]
        public WebServiceOption WebServiceOption { get; set; }
        /// <summary>
        /// Each JsonProperty name fixes the JSON key, so a C# property can be renamed without
        /// breaking existing files, but changing the attribute text does break them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("StoreName")]
        public string StoreName { get; set; }
        [Newtonsoft.Json.JsonProperty("StoreNumber")]
        public string StoreNumber { get; set; }
        [Newtonsoft.Json.JsonProperty("DeviceNumber")]
        public string DeviceNumber { get; set; }
        [Newtonsoft.Json.JsonProperty("DeviceIP")]
        public string DeviceIP { get; set; }
        [Newtonsoft.Json.JsonProperty("DhcpEnabled")]
        public bool DhcpEnabled { get; set; }
        [Newtonsoft.Json.JsonProperty("DefaultGateway")]
        public string DefaultGateway { get; set; }
        [Newtonsoft.Json.JsonProperty("SubnetMask")]
        public string SubnetMask { get; set; }
        [Newtonsoft.Json.JsonProperty("DNS1")]
        public string DNS1 { get; set; }
        [Newtonsoft.Json.JsonProperty("DNS2")]
        public string DNS2 { get; set; }
        [Newtonsoft.Json.JsonProperty("AudiblePriceEnabled")]
        public bool AudiblePriceEnabled { get; set; }
        [Newtonsoft.Json.JsonProperty("PIN")]
        public string PIN { get; set; }
        [Newtonsoft.Json.JsonProperty("PIN2")]
        public string PIN2 { get; set; }
        [Newtonsoft.Json.JsonProperty("PrinterPort")]
        public string PrinterPort { get; set; }
        /// <summary>
        /// The initializer runs before deserialization fills the object, so 58 survives when
        /// "PrintWidth" is absent, while an explicit value in the JSON replaces it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("PrintWidth")]
        public int PrintWidth { get; set; } = 58;
        [Newtonsoft.Json.JsonProperty("PrimaryColor")]
        public string PrimaryColor { get; set; }
        [Newtonsoft.Json.JsonProperty("AccentColor")]
        public string AccentColor { get; set; }
        [Newtonsoft.Json.JsonProperty("WebRequestURL")]
        public string WebRequestURL { get; set; }
        /// <summary>
        /// Has no initializer, so the list is null rather than empty when the key is absent, and
        /// code reading it must allow for both.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("RequestCustomHeader")]
        public List<CustomHeaderEntry> RequestCustomHeader { get; set; }
        [Newtonsoft.Json.JsonProperty("CustomUserAgent")]
        public string CustomUserAgent { get; set; }
        [Newtonsoft.Json.JsonProperty("Protocol")]
        public string Protocol { get; set; }
        [Newtonsoft.Json.JsonProperty("EnableWebRequestTimer")]
        public bool EnableWebRequestTimer { get; set; }
        [Newtonsoft.Json.JsonProperty("BarcodeField")]
        public string BarcodeField { get; set; }
        [Newtonsoft.Json.JsonProperty("NameField")]
        public string NameField { get; set; }
        [Newtonsoft.Json.JsonProperty("ShortDescField")]
        public string ShortDescField { get; set; }
        [Newtonsoft.Json.JsonProperty("DetailDescField")]
        public string DetailDescField { get; set; }
        [Newtonsoft.Json.JsonProperty("ActualPriceField")]
        public string ActualPriceField { get; set; }
        [Newtonsoft.Json.JsonProperty("ActualPriceQuantityField")]
        public string ActualPriceQuantityField { get; set; }
        [Newtonsoft.Json.JsonProperty("ActualPriceUnitField")]
        public string ActualPriceUnitField { get; set; }
        [Newtonsoft.Json.JsonProperty("RetailPriceField")]
        public string RetailPriceField { get; set; }
        [Newtonsoft.Json.JsonProperty("RetailPriceQuantityField")]
        public string RetailPriceQuantityField { get; set; }
        [Newtonsoft.Json.JsonProperty("RetailPriceUnitField")]
        public string RetailPriceUnitField { get; set; }
        [Newtonsoft.Json.JsonProperty("ProductImgField")]
        public string ProductImgField { get; set; }
        [Newtonsoft.Json.JsonProperty("PromoDescField")]
        public string PromoDescField { get; set; }
        [Newtonsoft.Json.JsonProperty("CurrencySymbol")]
        public string CurrencySymbol { get; set; }
        [Newtonsoft.Json.JsonProperty("ScanForPriceImageEnabled")]
        public bool ScanForPriceImageEnabled { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowImageIndexUrl")]
        public string SlideshowImageIndexUrl { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowVideoIndexUrl")]
        public string SlideshowVideoIndexUrl { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowUpdateTime")]
        public string SlideshowUpdateTime { get; set; }
        /// <summary>
        /// These three timing settings are ints with no initializer, so a config that omits them
        /// yields 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SlideshowInterval")]
        public int SlideshowInterval { get; set; }
        [Newtonsoft.Json.JsonProperty("ProductDisplayDuration")]
        public int ProductDisplayDuration { get; set; }
        [Newtonsoft.Json.JsonProperty("PriceRequestTimeout")]
        public int PriceRequestTimeout { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_FileName")]
        public string Local_FileName { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_Type")]
        public string Local_Type { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_Delimiter")]
        public string Local_Delimiter { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_TableName")]
        public string Local_TableName { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_HasColumnNames")]
        public bool Local_HasColumnNames { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_BarcodeColumn")]
        public string Local_BarcodeColumn { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_Desc1Column")]
        public string Local_Desc1Column { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_PriceColumn")]
        public string Local_PriceColumn { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_RetailPriceColumn")]
        public string Local_RetailPriceColumn { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_PromoDescColumn")]
        public string Local_PromoDescColumn { get; set; }
        [Newtonsoft.Json.JsonProperty("Local_PriceMultiplier")]
        public string Local_PriceMultiplier { get; set; }
        [Newtonsoft.Json.JsonProperty("UpdateIndexUrl")]
        public string UpdateIndexUrl { get; set; }
        /// <summary>
        /// SetAppAsLauncher and UpdateIndexUrl exist only on DeviceConfig and have no GlobalConfig
        /// counterpart.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SetAppAsLauncher")]
        public bool SetAppAsLauncher { get; set; }
        [Newtonsoft.Json.JsonProperty("ConfigVersion")]
        public string ConfigVersion { get; set; }
    }

    /// <summary>
    /// Carries the shared subset of DeviceConfig keys under identical JSON names. It omits the
    /// store, device, network, printer, Local_ and unit field settings, and Newtonsoft.Json skips
    /// any such keys found in the JSON by default.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class GlobalConfig
    {
        [Newtonsoft.Json.JsonProperty("AudiblePriceEnabled")]
        public bool AudiblePriceEnabled { get; set; }
        [Newtonsoft.Json.JsonProperty("PIN")]
        public string PIN { get; set; }
        [Newtonsoft.Json.JsonProperty("PIN2")]
        public string PIN2 { get; set; }
        [Newtonsoft.Json.JsonProperty("PrimaryColor")]
        public string PrimaryColor { get; set; }
        [Newtonsoft.Json.JsonProperty("AccentColor")]
        public string AccentColor { get; set; }
        [Newtonsoft.Json.JsonProperty("WebRequestURL")]
        public string WebRequestURL { get; set; }
        [Newtonsoft.Json.JsonProperty("RequestCustomHeader")]
        public List<CustomHeaderEntry> RequestCustomHeader { get; set; }
        [Newtonsoft.Json.JsonProperty("CustomUserAgent")]
        public string CustomUserAgent { get; set; }
        [Newtonsoft.Json.JsonProperty("Protocol")]
        public string Protocol { get; set; }
        [Newtonsoft.Json.JsonProperty("EnableWebRequestTimer")]
        public bool EnableWebRequestTimer { get; set; }
        [Newtonsoft.Json.JsonProperty("BarcodeField")]
        public string BarcodeField { get; set; }
        [Newtonsoft.Json.JsonProperty("NameField")]
        public string NameField { get; set; }
        [Newtonsoft.Json.JsonProperty("ShortDescField")]
        public string ShortDescField { get; set; }
        [Newtonsoft.Json.JsonProperty("DetailDescField")]
        public string DetailDescField { get; set; }
        [Newtonsoft.Json.JsonProperty("ActualPriceField")]
        public string ActualPriceField { get; set; }
        [Newtonsoft.Json.JsonProperty("ActualPriceQuantityField")]
        public string ActualPriceQuantityField { get; set; }
        [Newtonsoft.Json.JsonProperty("RetailPriceField")]
        public string RetailPriceField { get; set; }
        [Newtonsoft.Json.JsonProperty("RetailPriceQuantityField")]
        public string RetailPriceQuantityField { get; set; }
        [Newtonsoft.Json.JsonProperty("ProductImgField")]
        public string ProductImgField { get; set; }
        [Newtonsoft.Json.JsonProperty("PromoDescField")]
        public string PromoDescField { get; set; }
        [Newtonsoft.Json.JsonProperty("CurrencySymbol")]
        public string CurrencySymbol { get; set; }
        [Newtonsoft.Json.JsonProperty("ScanForPriceImageEnabled")]
        public bool ScanForPriceImageEnabled { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowImageIndexUrl")]
        public string SlideshowImageIndexUrl { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowVideoIndexUrl")]
        public string SlideshowVideoIndexUrl { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowUpdateTime")]
        public string SlideshowUpdateTime { get; set; }
        [Newtonsoft.Json.JsonProperty("SlideshowInterval")]
        public int SlideshowInterval { get; set; }
        [Newtonsoft.Json.JsonProperty("ProductDisplayDuration")]
        public int ProductDisplayDuration { get; set; }
        [Newtonsoft.Json.JsonProperty("PriceRequestTimeout")]
        public int PriceRequestTimeout { get; set; }
        [Newtonsoft.Json.JsonProperty("ConfigVersion")]
        public string ConfigVersion { get; set; }
    }

    /// <summary>
    /// One name and value pair, held in the RequestCustomHeader list of either config. The list
    /// order is kept as given in the JSON array.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class CustomHeaderEntry
    {
        [Newtonsoft.Json.JsonProperty("Name")]
        public string Name { get; set; }
        [Newtonsoft.Json.JsonProperty("Value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Both members are nullable, so an absent or null key leaves them null rather than at
    /// DateTime.MinValue or TimeSpan.Zero.
    /// </summary>
    [Newtonsoft.Json.JsonObject]
    public class SchedulePayload
    {
        [Newtonsoft.Json.JsonProperty("UpdateDate")]
        public System.DateTime? UpdateDate { get; set; }
        /// <summary>
        /// By default Newtonsoft.Json reads and writes a TimeSpan as text such as "02:30:00".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("UpdateTime")]
        public System.TimeSpan? UpdateTime { get; set; }
    }

    /// <summary>
    /// GetMediaTypeFromString depends on this member order and on the implicit numbering from 0;
    /// Image at 0 is also its fallback.
    /// </summary>
    public enum MediaType
    {
        Image, Video
    }

    /// <summary>
    /// Plain record without JSON attributes; its property names are lower camel case as declared.
    /// </summary>
    public class MediaObj
    {
        /// <summary>
        /// Held as text, so any text comparison orders "10" before "2".
        /// </summary>
        public string sortIndex { get; set; }
        public string mediaPath { get; set; }
        public MediaType mediaType { get; set; }
        public int duration { get; set; }
    }

    /// <summary>
    /// The declared order sets the numbers stored in DeviceConfig JSON (None 0, StoreScanServer 1,
    /// CustomDevelopment 2), so new members belong at the end.
    /// </summary>
    public enum WebServiceOption
    {
        None, StoreScanServer, CustomDevelopment
    }

}
