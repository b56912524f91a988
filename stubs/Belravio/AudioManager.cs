// Stand-in for the maker's SDK audio manager (Belravio.AudioManager): music and sounds from AudioConfig played
// through two AudioSources on an object kept across scene loads, with volumes, mute, pause and resume.
using Belravio.Audio;
using UnityEngine;

namespace Belravio
{
	public class AudioManager
	{
		public enum Type { BGM, SE }

		public static AudioManager Instance { get; private set; }

		private AudioSource bgmSource;
		private AudioSource seSource;
		private bool mute;

		public static void Initialize()
		{
			GameObject go = new GameObject("~AudioManager");
			Object.DontDestroyOnLoad(go);
			Instance = new AudioManager { bgmSource = go.AddComponent<AudioSource>(), seSource = go.AddComponent<AudioSource>() };
			Instance.bgmSource.loop = true;
		}

		public bool Mute
		{
			get { return mute; }
			set { mute = bgmSource.mute = seSource.mute = value; }
		}

		public void SetVolume(float volume, Type type)
		{
			(type == Type.BGM ? bgmSource : seSource).volume = Mathf.Clamp01(volume);
		}

		public void PlayBGM(BGM bgm)
		{
			bgmSource.clip = AudioConfig.Instance.BGM.AudioList[(int)bgm];
			bgmSource.Play();
		}

		public void PlaySE(SE se)
		{
			seSource.PlayOneShot(AudioConfig.Instance.SE.AudioList[(int)se], 1f);
		}

		public void PauseBGM()
		{
			bgmSource.Pause();
		}

		public void ResumeBGM()
		{
			bgmSource.UnPause();
		}
	}
}
