/*
 * Reads a text resource embedded in this class's own assembly and returns its whole contents as a
 * string, using the extended string as the manifest resource name.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace PriteTec.Core.Helpers
{
    public static class EmbeddedResourceExtension
    {   
        public static async Task<string> GetTextFromResource(this string resourceFileName)
        {
            // The name must be the full manifest resource name. An unknown name returns a null
            // stream, which makes the StreamReader constructor throw.
            var embeddedResourceStream = typeof(EmbeddedResourceExtension).GetTypeInfo()
                                                                          .Assembly.GetManifestResourceStream(
                                                                              resourceFileName);
            var textFromStream = "";
            // Disposing the reader also closes the resource stream.
            using (var reader = new StreamReader(embeddedResourceStream))
            {
                textFromStream = await reader.ReadToEndAsync();
            }

            return textFromStream;
        }
    }
}
