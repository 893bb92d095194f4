/*
 * Fetches one named text inside a coroutine, trying the url first, then a file cached under
 * persistent data, then a Resources text asset; the cache and Resources steps each run only when
 * their flag is set. The caller yields on LoadText and reads text afterwards, which stays null
 * when every source fails.
 */
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads a text from its url; when that fails, the copy cached under the same name, else the
/// Resources text asset of that name.
/// </summary>
public class WebLoader {
    public string text;

    private string name;
    private string url;

    public WebLoader(string name, string url) {
        this.name = name;
        this.url = url;
    }

    private string CachePath() {
        return Path.Combine(Application.persistentDataPath, name);
    }

    public IEnumerator LoadText(bool useCache, bool useResources) {
        // Cleared first so that a failed load does not leave the text from an earlier call.
        text = null;

        WWW www = new WWW(url);
        yield return www;

        // An empty reply counts as a failure, so it neither overwrites the cached copy nor is
        // returned.
        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text)) {
            text = www.text;
            if (useCache) {
                File.WriteAllText(CachePath(), text);
            }
            yield break;
        }
        Debug.Log("WebLoader: " + name + " not loaded: " + www.error);

        if (useCache && File.Exists(CachePath())) {
            Debug.Log("WebLoader: " + name + " from cache");
            text = File.ReadAllText(CachePath());
            yield break;
        }

        if (useResources) {
            Debug.Log("WebLoader: " + name + " from Resources");
            TextAsset asset = Resources.Load<TextAsset>(name);
            if (asset != null) {
                text = asset.text;
            }
        }
    }
}
