/*
 * Captures the Revit session's login id, user name, version number and active document path into
 * static properties each time an instance is constructed. It reports whether the license file at
 * the configured donate path reads as valid, discarding the parsed license and message.
 */
using Autodesk.Revit.UI;

namespace LanvoRo.LicenseManager;

public class AuthService
{
    public static string DocPath { get; private set; } = string.Empty;
    public static string RvtVersion { get; private set; } = string.Empty;
    public static string UserName { get; private set; } = string.Empty;
    public static string LoginUserId { get; private set; } = string.Empty;

    public AuthService(UIApplication uiapp)
    {
        var runtimeApp = uiapp.Application;
        LoginUserId = runtimeApp.LoginUserId;
        UserName = runtimeApp.Username;
        RvtVersion = runtimeApp.VersionNumber;
        // Without an active document, DocPath gets a fixed placeholder text rather than staying
        // empty.
        if (uiapp.ActiveUIDocument?.Document != null)
        {
            DocPath = uiapp.ActiveUIDocument.Document.PathName;
        }
        else
        {
            DocPath = "No Document Open";
        }
    }

    public bool CheckLicenseAndLogin()
    {
        if (IsLanvoRoDonateLicenseValid()) return true;
        return false;
    }

    private bool IsLanvoRoDonateLicenseValid()
    {
        var (rs, licInfo) = ReadLicHelper.ReadLanvoRoLic(AppConfig.Instance.Paths.DonateFilePath, out var message);
        return rs;
    }
}
