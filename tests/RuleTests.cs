/*
 * Checks level, column, save and purchase rules by calling the parser, level creator, columns,
 * data manager and store code directly, mostly without running frames. Logged text is captured to
 * check reported errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belravio;
using UnityEngine;
using Xunit;

/// <summary>The rules under the jobs that need no running frames: level text, patterns, columns, saved data, the purchase.</summary>
public class RuleTests
{
	[Fact]
	public void LevelParserIgnoresSpacesAndMendsBadHeights()
	{
		List<ColumnData> level = null;
		// Spaces are ignored. The heights 4 and 2 give 5 and 3 blocks, while the unparsable x and
		// the out-of-range 25 are logged and mended to one and two blocks.
		string log = Play.Capture(() => level = LevelParser.ParseLevel(new TextAsset(" 4, 2 ,x,25")));

		Assert.Equal(new[] { 0, 1, 2, 3 }, level.Select(c => c.Position));
		Assert.Equal(new[] { 5, 3, 1, 2 }, level.Select(c => c.Blocks.Count));
		Assert.Contains("Could not parse: x", log);
		Assert.Contains("Invalid height: 25", log);
	}

	[Fact]
	public void EveryPatternStaysInBoundsAndLeavesGaps()
	{
		CreateLevelManager.Instance.Initialize();
		// Fixed seed so the pattern lengths, drawn from 6 to 20, repeat on every run.
		UnityEngine.Random.InitState(7);
		int gaps = 0;
		for (int pattern = 0; pattern <= CreateLevelManager.MAX_PATTERN_INDEX; pattern++)
		{
			GameOptions.DEBUG_AUTO_LEVEL = pattern;
			try
			{
				for (int height = 3; height <= 12; height++)
				{
					List<ColumnData> columns = CreateLevelManager.Instance.GetRandomPattern(height, UnityEngine.Random.Range(6, 21));
					// Positions must run 0, 1, 2 without holes and tops must stay within
					// MaxBlockHeight. Across all patterns at least one empty column must appear.
					Assert.Equal(Enumerable.Range(0, columns.Count), columns.Select(c => c.Position));
					Assert.All(columns, c => Assert.True(c.Blocks.Count == 0 || c.Blocks.Max() <= MyScreen.MaxBlockHeight, "pattern " + pattern));
					gaps += columns.Count(c => c.Blocks.Count == 0);
				}
			}
			finally
			{
				GameOptions.DEBUG_AUTO_LEVEL = -1;
			}
		}
		Assert.True(gaps > 0);
	}

	[Fact]
	public void PowerupEndingLeavesThreeColumnsThenStepsDown()
	{
		// Time scale is static and an earlier test may have left it at 0 or above 1, so it is
		// pinned first.
		Time.timeScale = 1;
		List<ColumnData> columns = CreateLevelManager.Instance.GetPowerupEnding(8, 20);

		// Height 8 over 20: positions 0 to 16, a hole at 17 to 19, then ten columns from 20 whose
		// tops step down from 6 to 2.
		Assert.Equal(Enumerable.Range(0, 17).Concat(Enumerable.Range(20, 10)), columns.Select(c => c.Position));
		Assert.Equal(new[] { 6, 5, 5, 4, 4, 3, 3, 2, 2, 2 }, columns.Skip(17).Select(c => c.Blocks.Max()));
	}

	[Fact]
	public void HighestPositionIsTheTopOfTheUnbrokenStack()
	{
		Play.Boot();
		Play.Do("wait 1");
		Column Make(params int[] blocks) => new Column(new ColumnData(0, blocks.ToList()), 0, 0, null);

		// Blocks 0, 1 and 2 are present, so the top is 2 and block 5 above the missing 3 and 4 is
		// ignored. Without block 0, or with no blocks, the result is 0.
		Assert.Equal(2, Make(5, 2, 0, 1).GetHighestPosition());
		Assert.Equal(0, Make(1, 2).GetHighestPosition());
		Assert.Equal(0, Make().GetHighestPosition());
	}

	[Fact]
	public void PlayDayStrings()
	{
		Play.Boot();
		DataManager data = DataManager.Instance;
		string Day(int daysAgo, int length)
		{
			// One extra minute puts the login just past the day boundary.
			data.gameData.FirstLoginDateTime = DateTime.Now.AddDays(-daysAgo).AddMinutes(-1).ToBinary();
			return data.GetPlayDayAsString(length);
		}

		Assert.Equal("day_03", Day(3, 2));
		// Two digits at day 7 give after_day7 instead of a number; three digits pad day 5 and
		// leave day 1000 unpadded.
		Assert.Equal("after_day7", Day(7, 2));
		Assert.Equal("day_005", Day(5, 3));
		Assert.Equal("day_1000", Day(1000, 3));
		string day = null;
		// Five digits fails the assertion, which only logs, and the call falls back to two digits.
		Assert.Contains("Assertion failed", Play.Capture(() => day = Day(4, 5)));
		Assert.Equal("day_04", day);
	}

	[Fact]
	public void SavedDataIsEncryptedAndReloads()
	{
		Play.Boot();
		DataManager.Instance.gameData.Highscore = 42;
		DataManager.Instance.SaveData();
		// Dropping the loaded data makes Initialize read it back from the file.
		DataManager.Instance.gameData = null;

		DataManager.Instance.Initialize();

		Assert.Equal(42, DataManager.Instance.gameData.Highscore);
		string file = Directory.GetFiles(Play.SaveDir).Single();
		// The field name is absent from the file text.
		Assert.DoesNotContain("Highscore", File.ReadAllText(file));
		DataManager.Instance.ResetAllData();
		DataManager.Instance.Initialize();
		Assert.Equal(0, DataManager.Instance.gameData.Highscore);
	}

	[Fact]
	public void RemoveAdsPurchaseFailsUnpaidAndTheCallbackTurnsAdsOff()
	{
		Play.Boot();
		IAPResult result = IAPResult.Success;
		string log = Play.Capture(() => IAPManager.Instance.Purchase(IAPProduct.remove_ads, (product, r) => result = r));

		// The store declines the unpaid purchase: the callback gets Failed and ads stay on.
		Assert.Contains("store: purchase remove_ads declined", log);
		Assert.Equal(IAPResult.Failed, result);
		Assert.True(DataManager.Instance.gameData.AdsEnabled);

		// Calling the purchase callback directly reports it handled, and reloading shows ads were
		// turned off and saved.
		Assert.True(new IAPCallback().OnPurchasedProcess(IAPProduct.remove_ads, null));
		DataManager.Instance.Initialize();
		Assert.False(DataManager.Instance.gameData.AdsEnabled);
	}
}
