using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The level text is comma-separated column heights, with spaces ignored. Each column holds blocks
/// 0 through its height inclusive. Unparsable entries become height 0 (one block), and heights
/// above 20 become 1.
/// </summary>
public class LevelParser {
    /// <summary>
    /// Goes through each ColumnData and sets its position. Each column gets 1 up from the last one,
    /// The Data it currently sets is PositionData which helps for creation of levels
    /// </summary>
    /// <param name="levelAsset"></param>
    /// <returns></returns>
    public static List<ColumnData> ParseLevel(TextAsset levelAsset) {
        string text = levelAsset.text;
        List<ColumnData> level = new List<ColumnData>();

        text = text.Replace(" ", string.Empty);

        List<string> heights = text.Split(',').ToList();

        // Split always returns at least one element, so an empty text yields one unparsable entry
        // rather than this exception.
        if (heights.Count == 0) {
            throw new System.Exception("Trying to parse level with 0 elements");
        }

        int position = 0;
        foreach (string height in heights) {
            int heightValue = 0;
            try {
                heightValue = int.Parse(height);
                if (heightValue > 20) {
                    Debug.LogError("Invalid height: " + heightValue + ", from level: " + levelAsset);
                    heightValue = 1;
                }
            } catch {
                Debug.LogError("Could not parse: " + height + ", from level: " + levelAsset);
            }

            List<int> blocks = new List<int>();
            for (int i = 0; i <= heightValue; i++) {
                blocks.Add(i);
            }

            level.Add(new ColumnData(position++, blocks));
        }

        return level;
    }
}
