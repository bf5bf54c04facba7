using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Common.Xamarin.Utils
{
    /// <summary>
    /// Reads embedded resources by file name, whatever folder prefix the resource name carries.
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>
        /// Returns the whole text of the resource of <paramref name="assembly"/> whose name is
        /// <paramref name="resourceFileName"/> or ends with "." + it.
        /// </summary>
        public static string GetEmbeddedResourceString(Assembly assembly, string resourceFileName)
        {
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(name => name == resourceFileName ||
                                        name.EndsWith("." + resourceFileName, StringComparison.OrdinalIgnoreCase));

            if (resourceName == null)
            {
                throw new FileNotFoundException($"No embedded resource named {resourceFileName} in {assembly.GetName().Name}.");
            }

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
