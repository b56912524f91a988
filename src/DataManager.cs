/*
 * Holds the saved GameData in a lazily created singleton, loading it through DataSerializer on
 * Initialize, writing it back on SaveData and counting whole days since the first login.
 * Initialize must run before the other members, since they all read gameData.
 */
using System;
using UnityEngine.Assertions;

public class DataManager
{
	private static DataManager _instance;
	
	private const string GAME_DATA = "game_data";

	public GameData gameData;

	public static DataManager Instance {
        get {
            if (_instance == null) {
                _instance = new DataManager();
            }

            return _instance;
        }
    }
	
	public void Initialize()
	{
        DataSerializer.EnableEncryption("YOUR_ENCRYPTION_KEY", "YOUR_ENCRYPTION_IV");
        this.gameData = DataSerializer.GetData<GameData>(GAME_DATA);
        if (this.gameData == null) {
            this.gameData = new GameData();
        }

        // Each newly reached play day is recorded once and reported as a launch event with a
        // three-digit day label.
        if (DataManager.Instance.GetPlayDay() > DataManager.Instance.gameData.HighestLoginDay) {
                DataManager.Instance.gameData.HighestLoginDay = DataManager.Instance.GetPlayDay();
                Belravio.AnalyticsManager.Instance.LogEvent("launch", 
                    new Belravio.AnalyticsParameter("day", GetPlayDayAsString(3)));
        }
    }

    public void SaveData() {
        DataSerializer.SetData(GAME_DATA, this.gameData, false);
        DataSerializer.Apply();
    }

    public void ResetAllData() {
        this.gameData = new GameData();
        this.SaveData();
    }

    public int GetPlayDay() {
        var firstDateTime = DateTime.FromBinary(this.gameData.FirstLoginDateTime);
        var timeDiff = DateTime.Now.Subtract(firstDateTime);
        // The cast truncates, so 1.9 days since the first login counts as day 1.
        var diffDays = (int)timeDiff.TotalDays;
        return diffDays;
    }

    public string GetPlayDayAsString(int length) {
        Assert.IsTrue(length == 2 || length == 3);
        // Beyond the assertion check, any other length falls back to 2.
        if (length != 2 && length != 3) {
            length = 2;
        }

        var firstDateTime = DateTime.FromBinary(this.gameData.FirstLoginDateTime);
        var timeDiff = DateTime.Now.Subtract(firstDateTime);
        var diffDays = (int)timeDiff.TotalDays;
        // Two-digit labels cover days 0-6 as day_00..day_06 and group later days as after_day7;
        // three-digit labels pad up to day_999, so 12 days gives day_012 and 1234 gives day_1234.
        if (length == 2) {
            if (diffDays >= 7) {
                return "after_day7";
            }
            else {
                var day = diffDays.ToString("D2");
                return "day_" + day;
            }
        } else {
            if (diffDays < 1000) {
                var day = diffDays.ToString("D3");
                return "day_" + day;
            } else {
                return "day_" + diffDays;
            }
        }
    }
}
