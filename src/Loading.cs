// Loading: the loading layer that survives a scene load; it loads the scene after a delay and is removed by the new page.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {
    /// <summary>
    /// The loading layer now shown, until it is removed.
    /// </summary>
    public static Loading current;

    /// <summary>
    /// Seconds before the scene loads.
    /// </summary>
    public float delay;
    /// <summary>
    /// Seconds the layer stays after Remove is called.
    /// </summary>
    public float nextDelay;
    public bool isLaunchLoading;
    public string sceneName;

    /// <summary>
    /// Raised when the layer has been removed.
    /// </summary>
    public event Action<Loading> OnRemoved;

    /// <summary>
    /// Puts up the loading layer; the scene loads at Start plus delay (callers may set delay and
    /// nextDelay right after this call).
    /// </summary>
    public static Loading Create(string sceneName, float delay = 0) {
        GameObject go = new GameObject("Loading", typeof(Canvas));
        DontDestroyOnLoad(go);
        GameObject bg = new GameObject("bg", typeof(RectTransform), typeof(Image));
        bg.transform.SetParent(go.transform, false);
        RectTransform rt = (RectTransform)bg.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
        Loading loading = go.AddComponent<Loading>();
        loading.sceneName = sceneName;
        loading.delay = delay;
        current = loading;
        return loading;
    }

    private IEnumerator Start() {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// After nextDelay seconds: clears current, raises OnRemoved and destroys the layer.
    /// </summary>
    public void Remove() {
        StartCoroutine(OnRemove());
    }

    private IEnumerator OnRemove() {
        if (nextDelay > 0) {
            yield return new WaitForSeconds(nextDelay);
        }
        if (current == this) {
            current = null;
        }
        if (null != OnRemoved) {
            OnRemoved(this);
        }
        Destroy(gameObject);
    }
}
