// Hosts.csv: one host a line, "Name;ManualDownload (true/false);domain[,domain...]"; lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.IO;

namespace GaltaRa.Databases.Hosts
{
    public class HostDB
    {
        private readonly List<KeyValuePair<string, HostDBEntry>> domains = new List<KeyValuePair<string, HostDBEntry>>();

        public HostDB() : this(Path.Combine(AppContext.BaseDirectory, "Resources", "AIM", "Hosts.csv"))
        {
        }

        public HostDB(string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] v = line.Split(';');
                HostDBEntry host = new HostDBEntry() { Name = v[0].Trim(), ManualDownload = bool.Parse(v[1].Trim()) };
                foreach (string domain in v[2].Split(','))
                    domains.Add(new KeyValuePair<string, HostDBEntry>(domain.Trim().ToLower(), host));
            }
        }

        /// <summary>
        /// The host serving the URL, matched on its domain or a subdomain of it. A host not in the
        /// database is named after the URL's host name and downloads automatically.
        /// </summary>
        public HostDBEntry findHostForURL(string url)
        {
            string hostname = url;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                hostname = uri.Host;
            hostname = hostname.ToLower();

            foreach (var domain in domains)
            {
                if (hostname == domain.Key || hostname.EndsWith("." + domain.Key))
                    return domain.Value;
            }
            return new HostDBEntry() { Name = hostname, ManualDownload = false };
        }
    }
}
