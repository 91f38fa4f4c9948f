using System.Threading.Tasks;
using LicenseManagerForRvt.Helpers;

namespace LanvoRo.LicenseManager;

/// <summary>
/// Handles the initialization of license checks at plugin startup.
/// </summary>
public class LicenseInitializer(string licPath)
{
    /// <summary>
    /// Passed unchanged to the retrieval step together with an empty second argument.
    /// </summary>
    private readonly string _licPath = licPath;

    /// <summary>
    /// Triggers the license check.
    /// </summary>
    public async Task InitializeLicenseAsync()
    {
        await RetrieveLic.InitializeAsync(_licPath, string.Empty);
    }
}
