using UnityEngine;

namespace Ixritra
{
    public class Music : MonoBehaviour
    {
        void Start()
        {
            // Handler is never removed, so it stays attached to the shared Options after this
            // object is destroyed.
            Options.Get().OnMusicChange += delegate (bool value) {
                GetComponent<AudioSource>().enabled = Options.Get().IsMusicEnabled();
            };
            GetComponent<AudioSource>().enabled = Options.Get().IsMusicEnabled();
        }
    }
}
