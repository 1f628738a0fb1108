/*
 * Carries an account's subscription data for Json.NET, which maps each camelCase JSON key named in
 * a JsonProperty attribute onto the matching property when reading or writing JSON.
 */
using System;
using Newtonsoft.Json;

namespace ElbeRia.Helpers.Licensing
{
    /// <summary>
    /// The string given here sets the contract's Id only; member keys still come from the
    /// JsonProperty names below.
    /// </summary>
    [JsonObject("SubscriptionInfo")]
    public class SubscriptionInfo
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string EMail { get; set; }

        /// <summary>
        /// Json.NET parses these from JSON date strings; a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("subscriptionStart")]
        public DateTime SubscriptionStart { get; set; }

        [JsonProperty("subscriptionEnd")]
        public DateTime SubscriptionEnd { get; set; }

        [JsonProperty("subscriptionName")]
        public string SubscriptionName { get; set; }

        [JsonProperty("subscriptionDescription")]
        public string SubscriptionDescription { get; set; }

        [JsonProperty("emailSizeLimit")]
        public long EmailSizeLimit { get; set; }

        [JsonProperty("fileSizeLimit")]
        public long FileSizeLimit { get; set; }

        [JsonProperty("downloadsLimit")]
        public long DownloadsLimit { get; set; }
    }
}
