using UnityEngine;

public class TrollFaceData : MonoBehaviour
{
    public static string playerName;
    public static string uid;

    // carry forward the data between scenes
    private void Awake()
    {
        // Keeps this object alive across scene loads. The static fields survive scene loads
        // anyway.
        DontDestroyOnLoad(transform.gameObject);
    }

    // save the player name as the head and the body will change between game sessions
    // therefore it will always look random
    public static void Save()
    {
        // NetworkManager.Start reads this same key, with a different fallback when it is empty.
        PlayerPrefs.SetString("PlayerName", playerName);
    }

    // load the player name if any
    public static void Load()
    {
        // An empty result is how TitlePanelController detects a first play.
        playerName = PlayerPrefs.GetString("PlayerName", string.Empty);
    }
}
