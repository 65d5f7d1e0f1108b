using System;
using System.IO;
using System.Reflection;

namespace OpenIdAuthenticator
{
    /// <summary>
    /// Provides the logo embedded in the authenticator assembly as a base64
    /// "data:" URI, for use as an image source or a CSS <c>background-image</c>.
    ///
    /// The logo is read from the managed resource "{AssemblyName}.Logo.jpg".
    /// An empty string is returned if the resource is missing or cannot be read.
    /// </summary>
    internal static class BrandLogo
    {
        /// <summary>
        /// Built once on first access and cached, so a missing resource keeps returning an empty
        /// string until the process restarts.
        /// </summary>
        private static readonly Lazy<string> _dataUri = new Lazy<string>(BuildDataUri);

        public static string DataUri => _dataUri.Value;

        private static string BuildDataUri()
        {
            try
            {
                Assembly assembly = typeof(BrandLogo).Assembly;
                // The manifest name assumes the assembly name equals the default namespace of the
                // embedded file; a rename breaks the lookup silently.
                string resourceName = assembly.GetName().Name + ".Logo.jpg";

                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        return string.Empty;
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        string base64 = Convert.ToBase64String(ms.ToArray());
                        return "data:image/jpeg;base64," + base64;
                    }
                }
            }
            catch
            {
                // Any read failure yields an empty string, which the login page then uses as an
                // empty image URL.
                return string.Empty;
            }
        }
    }
}
