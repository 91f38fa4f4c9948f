namespace LicenseManagerForRvt.Helpers;

/// <summary>
/// A license as the license server returns it on activation; the same object, serialized and
/// encrypted, is the local license file.
/// </summary>
public class LicenseInfo
{
    public int id { get; set; }
    public int? orderId { get; set; }
    public int? productId { get; set; }
    public int? userId { get; set; }
    public string licenseKey { get; set; }
    public string expiresAt { get; set; }
    public int? validFor { get; set; }
    public string createdAt { get; set; }
    public string updatedAt { get; set; }

    /// <summary>
    /// This machine's activation; its token identifies this PC to the server.
    /// </summary>
    public ActivationData activationData { get; set; }
}

/// <summary>
/// One activation of a license, with the server's snake_case field names.
/// </summary>
public class ActivationData
{
    public int id { get; set; }
    public string token { get; set; }
    public int license_id { get; set; }
    public string label { get; set; }
    public int source { get; set; }
    public string ip_address { get; set; }
    public string user_agent { get; set; }
    public string meta_data { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }
    public string deactivated_at { get; set; }
}

/// <summary>
/// The activation counts of a validate answer.
/// </summary>
public class ValidateLicenseInfo
{
    [Newtonsoft.Json.JsonProperty("timesActivated")]
    public int? TimesActivated { get; set; }

    [Newtonsoft.Json.JsonProperty("timesActivatedMax")]
    public int? TimesActivatedMax { get; set; }
}
