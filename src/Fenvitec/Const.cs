/*
 * Fixed names and roots for the version and bundle files: the bundle extension, the version-list
 * file names, the Android platform folder, the cache directory under persistent data, and the
 * StreamingAssets root that BundleUpdate uses as its local source.
 */
using System.IO;
using UnityEngine;

namespace Fenvitec
{
    public static class Const
    {
        public const string BundleExtension = ".bdl";
        public const string VerExtension = ".ver.txt";
        public const string VerCacheDirectory = "vercache";
        public const string VerFileName = "all.ver.txt";
        public const string VerCacheFileName = "cache.ver.txt";
        public const string VerDirectory = "ver";
        public const string PLATFORM_PATH = "Bundles/android/";
        public const string PLATFORM = "android/";
        /// <summary>
        /// Recomputed on every read; BundleUpdate copies it once into cacheUrl.
        /// </summary>
        public static string VerCachePath
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, VerCacheDirectory); }
        }
        public const int NO_ERROR = 0;

        public static string LocalUrl
        {
            get
            {
                return Application.streamingAssetsPath;
            }
        }
    }
}
