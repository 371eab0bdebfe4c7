using UnityEngine;

namespace Ixritra
{
    public class Music : MonoBehaviour
    {
        OptionChanged<bool> onMusicChange;

        void Start()
        {
            // The handler is kept so that OnDestroy takes it off the shared Options again.
            Options.Get().OnMusicChange += onMusicChange = delegate (bool value) {
                GetComponent<AudioSource>().enabled = Options.Get().IsMusicEnabled();
            };
            GetComponent<AudioSource>().enabled = Options.Get().IsMusicEnabled();
        }

        void OnDestroy()
        {
            Options.Get().OnMusicChange -= onMusicChange;
        }
    }
}
