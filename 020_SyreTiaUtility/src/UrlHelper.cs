/*
 * Holds URL regex patterns and splits the last path segment of a URL into a file name and an
 * extension.
 */
using System.Text.RegularExpressions;
namespace SyreTia.Utility
{
    public  class UrlHelper
    {
        public static readonly string URL_PATTERN = @"^(https?|ftp|file|ws)://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?$";
        public static readonly string HTTP_PATTERN = @"(?<url>http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?)";

        public static ResourceInfo GetResourceName(string url)
        {
            string resourceNamePattern = @"^([\w\W]*)/([\w\W]*?)?\.(\w*?)?$";

            if (!Regex.IsMatch(url, resourceNamePattern))
            {
                return null;
            }

            Match match = Regex.Match(url, resourceNamePattern);
            return new ResourceInfo
            {
                ResourceName = match.Groups[2].Value,
                ExtenstionName = match.Groups[3].Value,
            };
        }
    }

    public class ResourceInfo
    {
        public string ResourceName { get; set; }
        public string ExtenstionName { get; set; }
    }

}
