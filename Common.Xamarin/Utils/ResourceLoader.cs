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
        /// Returns the whole text of the resource of <paramref name="assembly"/> whose name ends with
        /// "." + <paramref name="resourceFileName"/>.
        /// </summary>
        public static string GetEmbeddedResourceString(Assembly assembly, string resourceFileName)
        {
            var resourceName = assembly.GetManifestResourceNames().First(name => name.EndsWith("." + resourceFileName));

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
