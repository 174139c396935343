/*
 * Unity component that initializes SmartBeat on Awake, enables its logging and log redirect, and
 * forwards application pause changes to it.
 */
using UnityEngine;
namespace SmartBeat
{
    public class SmartBeatBehaviour : MonoBehaviour
    {
        private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";

        public SmartBeatBehaviour()
        {
        }

        private void Awake()
        {
            SmartBeat.init(APP_KEY, enabled());
            init();
        }

        private void init()
        {
            SmartBeat.enableLog();
            SmartBeat.enableLogRedirect("Unity");
        }

        /// <summary>
        /// Always returns true, so Awake initializes SmartBeat as enabled.
        /// </summary>
        private bool enabled()
        {
            bool enabled = true;
            return enabled;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            SmartBeat.onPause(pauseStatus);
        }
    }
}
