using System;
using System.IO;
using System.Text.Json;

namespace BridaNix
{
    /// <summary>
    /// The brand this client runs for, read once from brand.json beside the program.
    /// </summary>
    public static class BrandIdentity
    {
        public static string ActiveBrandId { get; }
        public static string DisplayName { get; }

        /// <summary>Base URL of the brand's edge gateway, without a trailing slash.</summary>
        public static string ApiEndpoint { get; }

        /// <summary>
        /// Runs once, on first use of any member. A missing brand.json or a missing property throws
        /// here, and every later access to the class throws again.
        /// </summary>
        static BrandIdentity()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "brand.json");
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
            var root = doc.RootElement;

            ActiveBrandId = root.GetProperty("brand_id").GetString() ?? string.Empty;
            DisplayName = root.GetProperty("display_name").GetString() ?? string.Empty;
            // Trimming the trailing slash lets callers append "/api/security/incident" without
            // doubling it: "a/b/" becomes "a/b".
            ApiEndpoint = (root.GetProperty("api_endpoint").GetString() ?? string.Empty).TrimEnd('/');
        }
    }
}
