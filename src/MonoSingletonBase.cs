/*
 * Gives a MonoBehaviour type T one scene-wide instance. Instance returns the cached component, or
 * searches the scene for components of T and creates a new GameObject carrying T when none exists.
 * Each closed type T has its own static instance and lock.
 */
using UnityEngine;
namespace PriviZo.TransitionEffect
{
    /// <summary>
    /// 泛型类中声明静态变量时要注意！尤其是新建Unity工程时，会自动挂载泛型类。泛型静态变量是根据不同的类型动态创建的，运行时才创建，因此要保证只有脚本想要的时候才挂载到游戏物体应该使用工具，或者程序代码中添加
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MonoSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static object _singletonLock = new object();


        /// <summary>
        /// Retrieves the instance.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_singletonLock)
                    {
                        T[] instances = FindObjectsOfType(typeof(T)) as T[];
                        // When more than one instance exists, null is returned without caching, so
                        // every later access searches again; the warning appears only in the
                        // editor.
                        if (instances.Length > 1)
                        {
                            if (Application.isEditor) Debug.LogWarning("MonoSingleton<T>.Instance: Only 1 singleton instance can exist in the scene. Null will be returned.");
                            return null;
                        }
                        else if (instances.Length == 0)
                        {
                            var obj = new GameObject();
                            _instance = obj.AddComponent<T>();
                            // The name ends with the full type name of T.
                            obj.name = "(singleton) " + typeof(T);
                        }
                        else _instance = instances[0];
                    }
                }

                return _instance;
            }
        }
    }
}
