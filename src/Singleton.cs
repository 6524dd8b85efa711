/*
 * A generic MonoBehaviour base where the first T to reach Awake becomes the static Instance and
 * later copies destroy their GameObject. Destroy clears Instance, deactivates the object and
 * destroys it, letting a new copy register.
 */
using UnityEngine;

/// <summary>
/// シングルトンテンプレート
/// </summary>
/// <typeparam name="T">対象のGameObjectのComponent情報</typeparam>
public class Singleton < T > : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Static per closed type, so each T has its own slot.
    /// </summary>
    protected static T instance;
    /// <summary>
    /// Instanceの取得
    /// </summary>
    public static T Instance
    {
        get{ return instance;}
    }

    protected bool isDestroyed;
    /// <summary>
    /// 現在このGameObjectが破壊されているかの取得
    /// </summary>
    public bool IsDestroyed
    {
        get { return isDestroyed; }
    }

    /// <summary>
    /// まだインスタンスとなるオブジェクトがない場合
    /// インスタンスにこのGameObjectの設定をする
    /// 次回以降はインスタンスが設定されているため自身を破壊する
    /// </summary>
    public virtual void Awake()
    {
        if (instance == null)
        {
            instance = GetComponent<T>();
        }
        else
        {
            // Destroy is deferred to the end of the frame, so subclass code after base.Awake still
            // runs on the duplicate.
            Destroy(gameObject);
        }
    }

    public virtual void Destroy()
    {
        instance = null;
        // Deactivating first stops the object at once, since the destroy itself happens later.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
