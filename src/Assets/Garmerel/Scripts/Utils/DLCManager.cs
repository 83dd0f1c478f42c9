/*
 * Keeps a static in-memory table of loaded asset bundles, keyed by URL, version and CRC, and loads
 * named assets from them. DownloadAssetBundle is a coroutine: it waits for Unity's cache, reuses a
 * recorded bundle or else loads one through the cache-or-download path and records it, then hands
 * the asset or null to the callback. UnloadAssetBundle releases a recorded bundle and drops its
 * entry, so a later download loads it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Garmerel.Utils
{
    /// <summary>
    /// DLC manager class.
    /// </summary>
    public class DLCManager
    {

        private class AssetBundleReference
        {
            public AssetBundle assetBundle;
            public int version;
            public uint crc;
            public string url;

            public AssetBundleReference(string urlIn, int versionIn, uint crcIn)
            {
                url = urlIn;
                version = versionIn;
                crc = crcIn;
            }
        }

        /// <summary>
        /// Keys join url, version and crc as text with no separator; for example, url "a", version
        /// 12 and crc 3 give "a123".
        /// </summary>
        private static Dictionary<string, AssetBundleReference> assetBundleRefs;        
               
        static DLCManager()
        {
            assetBundleRefs = new Dictionary<string, AssetBundleReference>();
        }

        /// <summary>
        /// Returns null when the bundle was never recorded or was removed by UnloadAssetBundle; it
        /// never starts a load itself.
        /// </summary>
        public static AssetBundle GetAssetBundle(string url, int version, uint crc)
        {
            string keyName = url + version.ToString() + crc.ToString();
            AssetBundleReference abRef;
            if (assetBundleRefs.TryGetValue(keyName, out abRef))
                return abRef.assetBundle;
            return null;
        }

        public static IEnumerator DownloadAssetBundle(string url, int version, uint crc, string name, Action<UnityEngine.Object> callback)
        {
            // Yields one frame at a time until Unity's cache system is ready, since
            // LoadFromCacheOrDownload depends on it.
            while (!Caching.ready)
            {
                Debug.Log("Caching not ready");
                yield return null;
            }

            UnityEngine.Object result = null;
            string key = url + version.ToString() + crc.ToString();
            
            // The AssetBundle-to-bool conversion is Unity's null check, so a recorded bundle is
            // reused instead of being loaded a second time.
            if (GetAssetBundle(url, version, crc))
            {
                AssetBundleRequest request = GetAssetBundle(url, version, crc).LoadAsync(name, typeof(UnityEngine.Object));
                yield return request;                
                result = request.asset;
            }
            else
            {
                using (WWW www = WWW.LoadFromCacheOrDownload(url, version, crc))
                {
                    yield return www;

                    // On error the coroutine waits one frame and then still reaches the callback,
                    // with null as the result.
                    if (www.error != null)
                    {
                        Debug.LogWarning("LOAD CACHE WARNING: " + www.error);
                        yield return null;
                    }
                    else
                    {
                        AssetBundleReference abRef = new AssetBundleReference(url, version, crc);

                        abRef.assetBundle = www.assetBundle;
                        AssetBundleRequest request = abRef.assetBundle.LoadAsync(name, typeof(UnityEngine.Object));
                        yield return request;
                        result = request.asset;
                        // Two coroutines for the same key can both get here, because each yields
                        // before this point; the check keeps the first recorded bundle and stops
                        // Add from throwing on a duplicate key.
                        if (!assetBundleRefs.ContainsKey(key))
                        {
                            assetBundleRefs.Add(key, abRef);
                        }
                    }
                }                
            }
			
            // Runs on every path, errors included, so callers must handle a null asset.
            callback(result);
        }

        public static void UnloadAssetBundle(string url, int version, bool unloadAllObjects)
        {
            string keyName = null;
            // Matches by url and version only, ignoring crc, and takes the first match the
            // dictionary yields.
            foreach (KeyValuePair<string, AssetBundleReference> pair in assetBundleRefs)
            {
                if (pair.Value.url == url && pair.Value.version == version)
                {
                    keyName = pair.Key;
                    break;
                }
            }
            AssetBundleReference abRef;
            if (keyName != null && assetBundleRefs.TryGetValue(keyName, out abRef))
            {
                // With unloadAllObjects true, Unity also destroys objects already loaded from the
                // bundle; with false, those objects stay.
                abRef.assetBundle.Unload(unloadAllObjects);
                abRef.assetBundle = null;
                assetBundleRefs.Remove(keyName);
            }
        }

        public static void CleanCache()
        {
            Caching.CleanCache();
        }

        /// <summary>
        /// Asks Unity's disk cache, not the in-memory table, so this can be true for a bundle that
        /// GetAssetBundle returns null for.
        /// </summary>
        public static bool isCached(string url, int version)
        {
            return Caching.IsVersionCached(url, version);
        }


        /// <summary>
        /// Returns true as soon as bundleItemName contains any listed string anywhere, not only at
        /// its start; an empty list gives false.
        /// </summary>
        private static bool EntryBundle(string bundleItemName, List<string> excludedPrefix)
        {
            bool result = false;
            foreach (string ex in excludedPrefix)
            {
                if (bundleItemName.Contains(ex))
                {
                    result = true;
                    return result;
                }
                result = false;
            }
            return result;
        }

    }
}
