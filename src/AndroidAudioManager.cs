/*
 * Preloads every SE and BGM enum value into a native Android audio pool in Awake, then plays them
 * by enum key through the static Instance. Awake must run before any PlaySE or PlayBGM call, since
 * both look up the dictionaries it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belravio;
using Belravio.Audio;
using UnityEngine.SceneManagement;

public class AndroidAudioManager : MonoBehaviour
{

	public static AndroidAudioManager Instance;

	Dictionary<SE, int> seDictionary;
	Dictionary<BGM, int> bgmDictionary;

	private float realTime;

	void Awake()
	{
		Instance = this;

		AndroidNativeAudio.makePool(16);

		seDictionary = new Dictionary<SE, int>();
		bgmDictionary = new Dictionary<BGM, int>();

		Array seEnums = Enum.GetValues (typeof (SE));
		foreach (SE se in seEnums)
		{
			// se_game_land_wav is skipped here and loaded after the loop because its file is a
			// .wav, not an .ogg. Adding it in the loop as well would throw on the duplicate key.
			if(se == SE.se_game_land_wav)
			{
				continue;
			}
			seDictionary.Add(se, AndroidNativeAudio.load( "SE/" + se.ToString() + ".ogg" ));
		}
		seDictionary.Add(SE.se_game_land_wav ,AndroidNativeAudio.load("SE/se_game_land_wav.wav"));

		Array bgmEnums = Enum.GetValues(typeof(BGM));
		foreach( BGM bgm in bgmEnums )
		{
			bgmDictionary.Add(bgm ,AndroidNativeAudio.load("BGM/" + bgm.ToString() + ".ogg"));
		}

	}

	public void PlaySE( SE se )
	{
		if(seDictionary.ContainsKey (se))
		{

			AndroidNativeAudio.play(seDictionary[se]);

		} else
		{
			Debug.LogError ("Key: " + se + " was never loaded");
		}
	}

	public void PlayBGM( BGM bgm )
	{
		if(bgmDictionary.ContainsKey(bgm)){
			// Times only the native play call and logs the result in seconds.
			realTime = Time.realtimeSinceStartup;
			AndroidNativeAudio.play(bgmDictionary[bgm]);
			Debug.Log("playTime: " + (Time.realtimeSinceStartup - realTime));
		}
		else
		{
			Debug.LogError ("Key: " + bgm + " was never loaded");
		}
	}
}
