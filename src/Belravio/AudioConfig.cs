/*
 * Holds the audio settings asset: an AudioListener flag plus BGM and SE clip lists. Instance loads
 * the "AudioConfig" asset from Resources on first access and caches it; if none is found it stays
 * null and the next access tries again.
 */
using UnityEngine;

namespace Belravio
{
    [CreateAssetMenu(fileName = "AudioConfig")]
    public class AudioConfig : ScriptableObject
    {
        [System.Serializable]
        public class AudioListConfig
        {
            public AudioClip[] AudioList;
        }

        private static AudioConfig _instance;
        public static AudioConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<AudioConfig>("AudioConfig");
                }

                return _instance;
            }
        }

        public bool CreateAudioListener = true;
        public AudioListConfig BGM;
        public AudioListConfig SE;
    }
}
