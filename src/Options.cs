/*
 * Holds process-wide options, created lazily on the first Get and backed by PlayerPrefs. Each
 * setter writes 1 or 0 under its key and then raises the matching event. Each getter reads its key
 * with a default of on, except background, which defaults to off.
 */
using System;
using Ixritra.Controller;
using UnityEngine;

namespace Ixritra
{
    public class Options
    {
        private static Options instance;

        /// <summary>
        /// Starting each event with an empty delegate lets the setters invoke it when there are no
        /// subscribers.
        /// </summary>
        public event OptionChanged<Boolean> OnMusicChange = delegate
         {
         };

        public event OptionChanged<Boolean> OnWeatherChange = delegate
         {
         };

        public event OptionChanged<Boolean> OnSocialChange = delegate
         {
         };

        public event OptionChanged<Boolean> OnBackgroundChange = delegate
         {
         };

        private Options()
        {
        }

        public static Options Get()
        {
            if (instance == null)
            {
                instance = new Options();
            }
            return instance;
        }

        public void SetBackgroundEnabled(bool enabled)
        {
            PlayerPrefs.SetInt("OPTION.BACKGROUND", enabled ? 1 : 0);
            OnBackgroundChange(enabled);
        }

        public bool IsBackgroundEnabled()
        {
            // Any stored value other than 1 reads as off.
            return PlayerPrefs.GetInt("OPTION.BACKGROUND", 0) == 1 ? true : false;
        }

        public bool IsSocialEnabled()
        {
            return PlayerPrefs.GetInt("OPTION.SOCIAL", 1) == 1 ? true : false;
        }

        public void SetSocialEnabled(bool enabled)
        {
            PlayerPrefs.SetInt("OPTION.SOCIAL", enabled ? 1 : 0);
            OnSocialChange(enabled);
        }


        public bool IsMusicEnabled()
        {
            return PlayerPrefs.GetInt("OPTION.MUSIC", 1) == 1 ? true : false;
        }

        public void SetMusicEnabled(bool enabled)
        {
            PlayerPrefs.SetInt("OPTION.MUSIC", enabled ? 1 : 0);
            // Listeners run after the new value is stored, so a handler that calls IsMusicEnabled
            // sees the new value.
            OnMusicChange(enabled);
        }

        public bool IsWeatherEnabled()
        {
            return PlayerPrefs.GetInt("OPTION.WEATHER", 1) == 1 ? true : false;
        }

        public void SetWeatherEnabled(bool enabled)
        {
            PlayerPrefs.SetInt("OPTION.WEATHER", enabled ? 1 : 0);
            OnWeatherChange(enabled);
        }

    }
}
