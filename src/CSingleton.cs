using UnityEngine;

/// <summary>
/// Base of the per-scene managers. The instance is looked up lazily from the loaded scenes, hidden
/// objects included, so it resolves during the owner's own Awake and needs no base Awake; the first
/// one enabled stays registered until it is destroyed, and the next access after that (a new scene)
/// finds the new one. Instance is null when there is none.
/// </summary>
public class CSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    //インスタンス
    static T g_instance;

    //インスタンスの取得
    public static T Instance {
        get {
            // A destroyed instance compares equal to null, so a scene change drops it here.
            if (g_instance == null) {
                g_instance = FindObjectOfType<T>(true);
            }
            return g_instance;
        }
    }

    //インスタンスのゲームオブジェクトの取得
    public static GameObject InstanceGameObject {
        get {
            T instance = Instance;
            return instance == null ? null : instance.gameObject;
        }
    }

    protected virtual void OnEnable() {
        // 最初に有効になったものを登録する
        if (g_instance == null) {
            g_instance = this as T;
        }
    }

    protected virtual void OnDestroy() {
        if (g_instance == this) {
            g_instance = null;
        }
    }
}
