/*
 * Loads Unity AssetBundles from file paths and pulls GameObjects or other typed assets out of
 * them. Each loaded bundle is kept in a static dictionary keyed by path, so a second request for
 * the same path reuses it instead of reading the file again. The cache must exist before any load,
 * and the Instance getter creates it through Initilize on first access. The path-based overloads
 * do the bundle lookup and the asset load in one call, while the bundle-based overloads work on a
 * bundle the caller already holds. Destroy unloads every cached bundle with its loaded assets and
 * empties the cache.
 */
using UnityEngine;
using System.Collections.Generic;


namespace PriviZo.TransitionEffect
{
    public class AssetBundleLoader
    {
        /// <summary>
        /// 刚载入的ab缓存
        /// </summary>
        public static Dictionary<string, AssetBundle> AssetCacheDic = null;
        /// <summary>
        /// 单例
        /// </summary>
        public static AssetBundleLoader _instance = null;
        /// <summary>
        /// 单例
        /// </summary>
        public static AssetBundleLoader Instance
        {
            // Initilize runs first, so the dictionary exists before any load method can use it; it
            // also replaces any dictionary already held.
            get
            {
                if (_instance == null)
                {
                    Initilize();
                    _instance = new AssetBundleLoader();
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// 载入ab文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public AssetBundle LoadAssetBundle(string path)
        {
            AssetBundle ab = null;
            // A miss records whatever LoadFromFile returned, null included, so a path that failed
            // once keeps returning null from the cache without another read.
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, ab);
            }
            Resources.UnloadUnusedAssets();
            return ab; 
        }

        /// <summary>
        /// With bInit true this returns a new scene copy from GameObject.Instantiate; with false it
        /// returns the asset object held by the bundle. A null bundle returns null without a log
        /// line.
        /// </summary>
        public GameObject LoadGObjFromAB(AssetBundle ab,string name,bool bInit = true)
        {
            GameObject obj = null;
            if (ab != null)
            {
                var objs = ab.LoadAsset<GameObject>(name);
                if (objs == null)
                {
                    Debug.Log(@"## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return null;
                }
                else
                {
                    if (bInit)
                    {
                        obj = GameObject.Instantiate(objs);
                    }
                    else
                    {
                        obj = objs;
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Returns default(T), which is null for these reference types, both for a null bundle and
        /// for a missing name; only the missing name is logged.
        /// </summary>
        public T LoadObjFromAB<T>(AssetBundle ab, string name) where T:UnityEngine.Object
        {
            T ret = default(T);
            if (ab != null)
            {
                ret = ab.LoadAsset<T>(name);
                if (ret == null)
                {
                    Debug.Log(@"## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return ret;
                }
            }
            return ret;
        }

        public GameObject LoadGObjFromAB(string path,string objName, bool bInit = true)
        {
            GameObject obj = null;
            AssetBundle ab = null;
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, ab);
            }
            // Unlike the bundle-based overload, a null bundle here is logged;
            // Resources.UnloadUnusedAssets runs only when the asset load succeeds.
            if (ab == null)
            {
                Debug.Log(@"## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return null;
            }
            else
            {
                var objs = ab.LoadAsset<GameObject>(objName);
                if (objs == null)
                {
                    Debug.Log(@"## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return null;
                }
                else
                {
                    if (bInit)
                    {
                        obj = GameObject.Instantiate(objs);
                    }
                    else
                    {
                        obj = objs;
                    }
                    Resources.UnloadUnusedAssets();
                    return obj;
                }
            }
        }



        public T LoadObjFromAB<T>(string path, string objName) where T : UnityEngine.Object
        {
            T tmpObj;
            AssetBundle ab = null;
            if (AssetCacheDic != null && AssetCacheDic.ContainsKey(path))
            {
                ab = AssetCacheDic[path];
            }
            else
            {
                ab = AssetBundle.LoadFromFile(path);
                AssetCacheDic.Add(path, ab);
            }
            if (ab == null)
            {
                Debug.Log(@"## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load assetbundle fail !! ");
                return default(T);
            }
            else
            {
                tmpObj = ab.LoadAsset<T>(objName);
                if (tmpObj == null)
                {
                    Debug.Log(@"## Uni Output Dev ## cls:AssetBundleLoader func:LoadAssetBundle info: load objs from assetbundle fail !! ");
                    return default(T);
                }
                else
                {
                    Resources.UnloadUnusedAssets();
                    return tmpObj;
                }
            }
        }
        /// <summary>
        /// 初始化缓存
        /// </summary>
        public static void Initilize()
        {
            // Bundles held by a replaced dictionary stay loaded but can no longer be reached
            // through the cache.
            AssetCacheDic = new Dictionary<string, UnityEngine.AssetBundle>();
        }
        /// <summary>
        /// 释放缓存
        /// </summary>
        public void Destroy()
        {
            if (AssetCacheDic != null)
            {
                // Unload(true) also destroys every asset already loaded from that bundle, so
                // objects obtained through the load methods stop being valid.
                foreach (string id in AssetCacheDic.Keys)
                {
                    if (AssetCacheDic[id] != null)
                        AssetCacheDic[id].Unload(true);
                }
                // Clearing after the loop avoids changing the dictionary while its Keys are
                // enumerated. The dictionary itself is kept, so loads work again without calling
                // Initilize.
                AssetCacheDic.Clear();
            }
        }
    }
}
