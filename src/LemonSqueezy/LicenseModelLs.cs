/*
 * Plain data classes that Json.NET fills from the license server's replies and from the cached
 * license file. One response class serves activation, validation and the empty trial records, so
 * any field absent from the JSON keeps its default: false, null, 0 or DateTime.MinValue.
 */
using System;

namespace LanvoRo.LemonSqueezy
{
    // --- CLASSES FOR DESERIALIZING LEMON SQUEEZY JSON ---

    public class LsActivateResponse
    {
        /// <summary>
        /// Activated and Valid are each enough for the license window to accept a cached record.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activated")]
        public bool Activated { get; set; }

        [Newtonsoft.Json.JsonProperty("valid")]
        public bool Valid { get; set; }

        [Newtonsoft.Json.JsonProperty("error")]
        public string Error { get; set; }

        [Newtonsoft.Json.JsonProperty("license_key")]
        public LsLicenseKey LicenseKey { get; set; }

        [Newtonsoft.Json.JsonProperty("instance")]
        public LsInstance Instance { get; set; }

        [Newtonsoft.Json.JsonProperty("meta")]
        public LsMeta Meta { get; set; }
    }

    public class LsLicenseKey
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public long Id { get; set; }

        [Newtonsoft.Json.JsonProperty("status")]
        public string Status { get; set; }

        [Newtonsoft.Json.JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// The license grid shows a null limit as unlimited.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("activation_limit")]
        public int? ActivationLimit { get; set; }

        [Newtonsoft.Json.JsonProperty("activation_usage")]
        public int ActivationUsage { get; set; }

        [Newtonsoft.Json.JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Null means no expiry: the offline expiry check is skipped and no remaining-days row is
        /// shown, while trial records without it are rejected.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("expires_at")]
        public DateTime? ExpiresAt { get; set; }

        [Newtonsoft.Json.JsonProperty("test_mode")]
        public bool TestMode { get; set; }
    }

    /// <summary>
    /// Id is required for background validation; Name fills the Machine row.
    /// </summary>
    public class LsInstance
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
    }

    public class LsMeta
    {
        [Newtonsoft.Json.JsonProperty("product_name")]
        public string ProductName { get; set; }

        [Newtonsoft.Json.JsonProperty("customer_name")]
        public string CustomerName { get; set; }

        [Newtonsoft.Json.JsonProperty("customer_email")]
        public string CustomerEmail { get; set; }

        [Newtonsoft.Json.JsonProperty("variant_name")]
        public string VariantName { get; set; }
    }
}
