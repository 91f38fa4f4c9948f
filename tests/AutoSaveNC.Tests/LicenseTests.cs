/*
 * Exercises the license reader and the startup license check, using files encrypted with
 * EncryptHelper.EncryptString. Reading fails with a fixed message for a missing, expired or
 * deactivated file. The startup check is pointed at a loopback URL through BaseInfo.ApiBaseUrl.
 * With nothing listening, the file must stay byte-for-byte the same. With a one-shot HttpListener
 * answering the validate request, the check must write this machine's deactivation back into the
 * file.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LanvoRo.LicenseManager;
using LicenseManagerForRvt.Helpers;
using Newtonsoft.Json;
using Xunit;

namespace AutoSaveNC.Tests;

public class LicenseTests
{
    /// <summary>
    /// A null deactivatedAt writes an active activation; the token tok-1 is the one the served
    /// reply marks as deactivated.
    /// </summary>
    private static string WriteLic(string expiresAt, string deactivatedAt)
    {
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var lic = new LicenseInfo
        {
            licenseKey = "TEST-KEY", expiresAt = expiresAt,
            activationData = new ActivationData { token = "tok-1", deactivated_at = deactivatedAt }
        };
        File.WriteAllText(path, EncryptHelper.EncryptString(JsonConvert.SerializeObject(lic)));
        return path;
    }

    /// <summary>
    /// Port 0 lets the OS pick a free loopback port, which is released again so the test can use
    /// it.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Theory]
    [InlineData("missing", "License has expired!")]
    [InlineData("expired", "License has expired!")]
    [InlineData("deactivated", "License is deactivated!")]
    public void ReadLanvoRoLic_refuses_missing_expired_and_deactivated(string state, string expected)
    {
        // A missing file gets the same message as an expired one. The deactivated case has a
        // far-future expiry, so only the deactivation can make it fail.
        var path = state switch
        {
            "missing" => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()),
            "expired" => WriteLic("2000-01-01 00:00:00", null),
            _ => WriteLic("2999-01-01 00:00:00", "2024-05-01 10:00:00")
        };

        var (ok, _) = ReadLicHelper.ReadLanvoRoLic(path, out var message);

        Assert.False(ok);
        Assert.Equal(expected, message);
    }

    [Fact]
    public async Task Startup_check_leaves_file_as_is_when_server_is_unreachable()
    {
        // ApiBaseUrl is static, so each test sets it before the check; nothing listens on this
        // port, so the request can't connect.
        BaseInfo.ApiBaseUrl = $"http://127.0.0.1:{FreePort()}/wp-json/lmfwc/v2";
        var path = WriteLic("2000-01-01 00:00:00", null);
        var before = File.ReadAllBytes(path);

        await ReadLicHelper.CheckLanvoRoLicense(path);

        Assert.Equal(before, File.ReadAllBytes(path));
    }

    [Fact]
    public async Task Startup_check_writes_back_the_servers_deactivation_of_this_machine()
    {
        var port = FreePort();
        BaseInfo.ApiBaseUrl = $"http://127.0.0.1:{port}/wp-json/lmfwc/v2";
        var path = WriteLic("2000-01-01 00:00:00", null);
        using var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // Serves exactly one request. Of the two activations in the reply, only tok-1 matches the
        // file's token and has a deactivated_at, so the other entry must not count. The request
        // path is returned so the URL can be checked.
        var serve = Task.Run(async () =>
        {
            var ctx = await server.GetContextAsync();
            var body = Encoding.UTF8.GetBytes(
                "{\"success\":true,\"data\":{\"activationData\":[{\"token\":\"other\",\"deactivated_at\":null}," +
                "{\"token\":\"tok-1\",\"deactivated_at\":\"2024-05-01 10:00:00\"}]}}");
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
            return ctx.Request.Url.AbsolutePath;
        });

        await ReadLicHelper.CheckLanvoRoLicense(path);

        ReadLicHelper.ReadLanvoRoLic(path, out var message);
        Assert.Equal("License is deactivated!", message);
        // Awaited after the check, once the request is done; the expected path is the base path
        // plus /licenses/validate/ plus the key.
        Assert.Equal("/wp-json/lmfwc/v2/licenses/validate/TEST-KEY", await serve);
    }
}
