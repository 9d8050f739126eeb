/*
 * Gives each T one lazily found or created instance that survives scene loads, with an opt-in to
 * drop it on the next scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            // Looks for an existing T in the scene first and creates a new GameObject named "__"
            // plus the type name only when none exists. Either way, the instance is marked
            // DontDestroyOnLoad.
            if (m_instance == null)
            {
                m_instance = FindFirstObjectByType(typeof(T)) as T;

                if (m_instance == null)
                {
                    var obj = new GameObject("__" + typeof(T).ToString());
                    m_instance = obj.AddComponent<T>();
                }

                DontDestroyOnLoad(m_instance);
            }
            return m_instance;
        }
    }

    public void Dummy()
    {
    }

    public void SetToDestroOnLoad()
    {
        // Removing the handler before adding it keeps it from being subscribed twice when this is
        // called more than once.
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        try
        {
            Destroy(gameObject);
        }
        catch { }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        // Clearing the static lets the next Instance access find or create a fresh instance
        // instead of returning a destroyed one.
        m_instance = null;
    }

    private void OnApplicationQuit()
    {
        m_instance = null;
    }
}
