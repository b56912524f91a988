/*
 * Holds serializable player settings and progress, with the constructor setting defaults for
 * sound, ads, haptics and tutorial state.
 */
using System;
using UnityEngine;

[Serializable]
public class GameData
{
    public int Highscore;
    public bool SoundEnabled = true;
    public bool AdsEnabled = true;
    public bool TutorialCompleted = false;

    public int version = 0;
    public long FirstLoginDateTime;
    public int HighestLoginDay;
    public bool HapticFeedbackEnabled;

    public GameData()
    {
        Highscore = 0;
        TutorialCompleted = false;
        version = 0;
        // Stores the creation time as a long through ToBinary, which keeps the DateTime kind so
        // DateTime.FromBinary can restore it.
        FirstLoginDateTime = DateTime.Now.ToBinary();
        HighestLoginDay = 0;
        SoundEnabled = true;
        AdsEnabled = true;
        HapticFeedbackEnabled = true;
    }
}
