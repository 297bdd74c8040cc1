/*
 * Keeps its GameObject alive across scene loads whenever it is enabled.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{

    void OnEnable()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
