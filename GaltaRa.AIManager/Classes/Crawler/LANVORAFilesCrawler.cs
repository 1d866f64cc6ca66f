/*
 * Lists objects in one S3 bucket to find what the server offers. The constructor crawls a resource
 * prefix and a flightplan prefix and fills the instance lists. Two static methods each read one
 * add-on version from an archive's file name. Every listing pages through results with a
 * continuation token and blocks on the async call until all pages are in. Because the crawl
 * finishes inside the constructor, the lists and Online_AIMDatabaseVersion are ready once it
 * returns, and a missing or repeated database archive makes construction throw.
 */
using GaltaRa.AIManager.Classes.OCI.Airports;
using GaltaRa.AIManager.Classes.OnlineFlightplans;
using GaltaRa.AIManager.Classes.OnlineFlightplans.Developer;
using GaltaRa.AIManager.Classes.Util;
using GaltaRa.AIManager.Properties;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Utilities.FlightSimulator;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace GaltaRa.AIManager.Classes.Crawler
{
    class LANVORAFilesCrawler
    {
        internal List<OnlineFlightplan> OnlineFiles { get; private set; } = new List<OnlineFlightplan>();
        internal List<EVPModificationFile> OnlineEVPFiles { get; private set; } = new List<EVPModificationFile>();
        internal List<InstallableAirport> OnlineAirports { get; private set; } = new List<InstallableAirport>();
        internal List<string> OnlineSplachScreens { get; private set; } = new List<string>();
        /// <summary>
        /// Overwritten during construction with the text taken from the database archive's file
        /// name.
        /// </summary>
        internal string Online_AIMDatabaseVersion = "19000101_0000";

        public LANVORAFilesCrawler(FSType fSType)
        {
            AIManagerLogger.logStackTrace("Crawl LANVORA Files");
            // This setting is process-wide, so it affects every later connection made through
            // ServicePointManager, not just these listings.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Runs synchronously, so the caller waits for every listing to finish.
            this.crawl(fSType);
        }

        /// <summary>
        /// Returns the version text of the first non-empty object under the visual library path.
        /// The file name has the resource prefix and the .zip extension removed: with a prefix P, a
        /// key ending in /P1.4.zip gives 1.4. First throws if no such object exists.
        /// </summary>
        public static string GetOnlineMSFSVisualLibVersion()
        {
            IAmazonS3 client = new AmazonS3Client(new BasicAWSCredentials("YOUR_AWS_ACCESS_KEY", "YOUR_AWS_SECRET_KEY"), new AmazonS3Config { ServiceURL = Settings.Default.Server_S3ServiceURL, ForcePathStyle = true });
            ListObjectsV2Request request = new ListObjectsV2Request
            {
                BucketName = "flightplan-files",
                Prefix = Resources.SERVER_OCI_ADDON_MSFS_VISUALLIB_RELATIVPATH
            };
            List<S3Object> response = new List<S3Object>();
            ListObjectsV2Response result;
            // Each call returns one page of keys. The continuation token from that page goes into
            // the next request until the service reports no more pages.
            do
            {
                result = client.ListObjectsV2Async(request).GetAwaiter().GetResult();
                response.AddRange(result.S3Objects);
                request.ContinuationToken = result.NextContinuationToken;
            } while (result.IsTruncated == true);
            // Size > 0 skips zero-byte keys, and the object used is whichever match the listing
            // returns first.
            return response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_OCI_ADDON_MSFS_VISUALLIB_RELATIVPATH)).First().Key.Split('/').Last().Replace(Resources.AIGAIM_OCI_ADDON_MSFS_VISUALLIB_PREFIX, "").Replace(".zip", "");
        }

        /// <summary>
        /// Does the same lookup as the visual library version, but for the model behaviour path and
        /// prefix.
        /// </summary>
        public static string GetOnlineMSFSModelBehaviorVersion()
        {
            IAmazonS3 client = new AmazonS3Client(new BasicAWSCredentials("YOUR_AWS_ACCESS_KEY", "YOUR_AWS_SECRET_KEY"), new AmazonS3Config { ServiceURL = Settings.Default.Server_S3ServiceURL, ForcePathStyle = true });
            ListObjectsV2Request request = new ListObjectsV2Request
            {
                BucketName = "flightplan-files",
                Prefix = Resources.SERVER_OCI_ADDON_MSFS_MODELBEHAVIOR_RELATIVPATH
            };
            List<S3Object> response = new List<S3Object>();
            ListObjectsV2Response result;
            do
            {
                result = client.ListObjectsV2Async(request).GetAwaiter().GetResult();
                response.AddRange(result.S3Objects);
                request.ContinuationToken = result.NextContinuationToken;
            } while (result.IsTruncated == true);
            return response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_OCI_ADDON_MSFS_MODELBEHAVIOR_RELATIVPATH)).First().Key.Split('/').Last().Replace(Resources.AIGAIM_OCI_ADDON_MSFS_MODELBEHAVIOR_PREFIX, "").Replace(".zip", "");
        }

        /// <summary>
        /// Runs two listings in order: first the resource folder for the database archive and
        /// splash screens, then the flightplans folder. Results are appended to the instance lists.
        /// </summary>
        private void crawl(FSType fSType) {
            string baseurl = Settings.Default.Server_FilesURL;
            IAmazonS3 client = new AmazonS3Client(new BasicAWSCredentials("YOUR_AWS_ACCESS_KEY", "YOUR_AWS_SECRET_KEY"), new AmazonS3Config { ServiceURL = Settings.Default.Server_S3ServiceURL, ForcePathStyle = true });
            ListObjectsV2Request request = new ListObjectsV2Request
            {
                BucketName = "flightplan-files",
                Prefix = "Resources/AIM_data/"
            };
            List<S3Object> response = new List<S3Object>();
            ListObjectsV2Response result;
            do
            {
                result = client.ListObjectsV2Async(request).GetAwaiter().GetResult();
                response.AddRange(result.S3Objects);
                request.ContinuationToken = result.NextContinuationToken;
            } while (result.IsTruncated == true);

            // Database version and splash screens
            S3Object aimdbFile = response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_AIMDB_RELATIVEPATH)).Single();
            // Takes the file name after the prefix, up to its first dot. For example,
            // "LANVORA_AIMDatabases_abc.zip" gives "abc". Single above throws on zero or several
            // matches.
            this.Online_AIMDatabaseVersion = aimdbFile.Key.Split('/').Last().Split('.').First().Replace("LANVORA_AIMDatabases_", "");
            // MSFS2020 uses its own splash-screen path, and every other simulator type uses the
            // P3D path. Keys under the inactive subfolder are left out, and each entry is stored
            // as the files URL followed by the key.
            if (fSType == FSType.MSFS2020)
            {
                foreach (var file in response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_AIM_SPLACHSCREEN_MSFS_RELATIVEPATH) && !n.Key.StartsWith(Resources.SERVER_AIM_SPLACHSCREEN_MSFS_RELATIVEPATH + "inactive")))
                {
                    OnlineSplachScreens.Add(baseurl + file.Key);
                }
            }
            else
            {
                foreach (var file in response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_AIM_SPLACHSCREEN_P3D_RELATIVEPATH) && !n.Key.StartsWith(Resources.SERVER_AIM_SPLACHSCREEN_P3D_RELATIVEPATH + "inactive")))
                {
                    OnlineSplachScreens.Add(baseurl + file.Key);
                }
            }

            // Flightplans
            request = new ListObjectsV2Request
            {
                BucketName = "flightplan-files",
                Prefix = "Flightplans/"
            };
            // Replacing the list empties the collected objects, so only flightplan keys are
            // filtered below; the client and request pattern are reused.
            response = new List<S3Object>();
            do
            {
                result = client.ListObjectsV2Async(request).GetAwaiter().GetResult();
                response.AddRange(result.S3Objects);
                request.ContinuationToken = result.NextContinuationToken;
            } while (result.IsTruncated == true);

            // The third argument is always "LANVORA" for files under this path.
            foreach (var file in response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_FLIGHTPLANS_LANVORA_RELATIVEPATH) && !n.Key.StartsWith(Resources.SERVER_FLIGHTPLANS_LANVORA_RELATIVEPATH + "archive")))
            {
                // The second argument is the last path segment, the file name.
                OnlineOCIReadyFlightplan onlineFlightplan = new OnlineOCIReadyFlightplan(baseurl + file.Key, file.Key.Split('/').Last(), "LANVORA");
                OnlineFiles.Add(onlineFlightplan);
            }

            // Files under the other path take the text before the first underscore of the file
            // name as the third argument, so ABC_Summer.txt gives ABC. A name with no underscore
            // is used whole, and archive keys are skipped as above.
            foreach (var file in response.Where(n => n.Size > 0 && n.Key.StartsWith(Resources.SERVER_FLIGHTPLANS_OTHER_RELATIVEPATH) && !n.Key.StartsWith(Resources.SERVER_FLIGHTPLANS_OTHER_RELATIVEPATH + "archive")))
            {
                OnlineOCIReadyFlightplan onlineFlightplan = new OnlineOCIReadyFlightplan
                    (baseurl + file.Key, 
                    file.Key.Split('/').Last(), 
                    file.Key.Split('/').Last().Split('_').First());
                OnlineFiles.Add(onlineFlightplan);
            }
        }
    }
}
