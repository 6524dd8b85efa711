/*
 * Same first-wins rule as Singleton, but the surviving object is kept across scene loads. Instance
 * is never cleared here, so later copies of T always destroy themselves.
 */
using UnityEngine;
/// <summary>
/// シングルトンテンプレート（シーンをまたいで表示したい物用）
/// </summary>
/// <typeparam name="T">対象のGameObjectのComponent情報</typeparam>
public class SingletonDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get { return instance; }
    }

    public virtual void Awake()
    {
        if (instance == null)
        {
            // DontDestroyOnLoad applies to root GameObjects, so this component should sit on a
            // root object.
            instance = GetComponent<T>();
            //シーンをまたいでもオブジェクトを破壊しない(保持される）
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
