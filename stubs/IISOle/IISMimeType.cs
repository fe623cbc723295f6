// Stand-in for IISOle.IISMimeType, an entry of the IIS metabase's MIME map (IIS://LocalHost/MimeMap), which only IIS on
// Windows has. ReadMimeMap reads the whole map from the text file named by the appSetting "MimeMapFile" ("~/..." from
// the site's root): one entry a line, ".ext type/subtype"; blank lines and lines starting with # are skipped.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace IISOle
{
    public class IISMimeType
    {
        public string Extension { get; set; }

        public string MimeType { get; set; }

        /// <summary>The entries of the MIME map file, in file order (none when no file is named).</summary>
        public static List<IISMimeType> ReadMimeMap()
        {
            List<IISMimeType> map = new List<IISMimeType>();
            string path = ConfigurationManager.AppSettings["MimeMapFile"];
            if (string.IsNullOrEmpty(path))
                return map;
            if (path.StartsWith("~"))
                path = HostingEnvironment.MapPath(path);
            foreach (string line in File.ReadAllLines(path))
            {
                string entry = line.Trim();
                if (entry.Length == 0 || entry.StartsWith("#"))
                    continue;
                string[] parts = entry.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                    map.Add(new IISMimeType { Extension = parts[0], MimeType = parts[1].Trim() });
            }
            return map;
        }
    }
}
