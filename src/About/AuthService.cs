/*
 * Copies the Revit login id, user name, version number and active document path into static
 * properties, so the values from the latest construction can be read anywhere without keeping an
 * instance.
 */
using Autodesk.Revit.UI;

namespace LanvoRo.About
{
    public class AuthService
    {
        public static string DocPath { get; private set; } = string.Empty;
        public static string RvtVersion { get; private set; } = string.Empty;
        public static string UserName { get; private set; } = string.Empty;
        public static string LoginUserId { get; private set; } = string.Empty;

        public AuthService(UIApplication uiapp)
        {
            var app = uiapp.Application;
            LoginUserId = app.LoginUserId;
            UserName = app.Username;
            RvtVersion = app.VersionNumber;
            
            // Without an active document, DocPath holds a readable placeholder instead of staying
            // empty.
            if (uiapp.ActiveUIDocument?.Document != null)
                DocPath = uiapp.ActiveUIDocument.Document.PathName;
            else
                DocPath = "No Document Open";
        }
    }
}
