/*
 * Builds level terrain as lists of ColumnData, where each column has a position and a list of
 * filled block rows counted up from row 0. A lazily created singleton keeps a table of generator
 * methods that Initialize fills in. GetRandomPattern calls one of them, chosen at random or fixed
 * by a debug option, with a starting height and a column count. Each generator turns heights into
 * stacked rows through GetBlocksUpTo, uses empty block lists as gaps, and some add blocks at high
 * rows above the floor. Initialize must run before GetRandomPattern or PatternCount, because both
 * read the table it builds.
 */
using System;

using System.Collections.Generic;

using UnityEngine;



public class CreateLevelManager {



    /// <summary>
    /// Shared signature of every entry in the pattern tables: a starting height and a requested
    /// column count go in, and the generated columns come out.
    /// </summary>
    private delegate List<ColumnData> LevelPattern(int height, int length);



    /// <summary>
    /// Matches the highest valid index into AllPatterns, which holds 14 entries (indices 0 to 13).
    /// </summary>
    public const int MAX_PATTERN_INDEX = 13;


    #region Singleton
    /// <summary>
    /// Created on the first read of Instance; the private constructor blocks any other
    /// construction.
    /// </summary>
    private static CreateLevelManager _instance;

    private CreateLevelManager() { }

    public static CreateLevelManager Instance {
        get {
            if (_instance == null) {
                _instance = new CreateLevelManager();
            }
            return _instance;
        }
    }
    #endregion Singleton



    /// <summary>
    /// Height cap used by GetAscending and GetRandomAscend, which both start at most at MAX_HEIGHT
    /// - 1.
    /// </summary>
    public const int MAX_HEIGHT = 13;



    /// <summary>
    /// Stays null until Initialize runs. GetRandomPattern and PatternCount index into this list and
    /// depend on its order and count.
    /// </summary>
    private List<LevelPattern> AllPatterns;
    private List<LevelPattern> StartingPatterns;



    /// <summary>
    /// Rebuilds both tables from scratch, so calling it again resets them rather than adding
    /// duplicate entries.
    /// </summary>
    public void Initialize() {

        AllPatterns = new List<LevelPattern>();

        AllPatterns.Add(GetAscending);
        AllPatterns.Add(GetDescending);
        AllPatterns.Add(GetRandomMountain);
        AllPatterns.Add(GetRandomAscend);
        AllPatterns.Add(GetRandomDescend);
        AllPatterns.Add(GetFlatRandom);
        AllPatterns.Add(GetFlatRandomHard);
        AllPatterns.Add(GetRandomSplit);
        AllPatterns.Add(GetRandomCave);
        AllPatterns.Add(GetRandomCaveJump);
        AllPatterns.Add(GetRandomJump);
        AllPatterns.Add(GetRandomJumpEasy);
        AllPatterns.Add(GetRandomExtremeJumps);
        AllPatterns.Add(GetRandomExtremeJumpsEasy);

        StartingPatterns = new List<LevelPattern>();
        StartingPatterns.Add(GetFlatRandom);
        StartingPatterns.Add(GetRandomJumpEasy);
        StartingPatterns.Add(GetDescending);
        StartingPatterns.Add(GetRandomDescend);

    }



    /// <summary>
    /// A DEBUG_AUTO_LEVEL of zero or more forces that index into AllPatterns. Otherwise the int
    /// overload of Random.Range, whose upper bound is exclusive, picks from 0 to Count - 1.
    /// </summary>
    public List<ColumnData> GetRandomPattern(int startingHeight, int length) {
        if (GameOptions.DEBUG_AUTO_LEVEL >= 0) {
            return AllPatterns[GameOptions.DEBUG_AUTO_LEVEL](startingHeight, length);
        }
        return AllPatterns[UnityEngine.Random.Range(0, AllPatterns.Count)](startingHeight, length);
    }
    /// <summary>
    /// Ignores both arguments and always returns 19 flat columns, each filled from row 0 to row 4.
    /// </summary>
    public List<ColumnData> GetRandomStartingPattern(int startingHeight, int length) {
        return GetFlat(4, 19);
    }
    public List<ColumnData> GetColumnsFromTextAsset(TextAsset asset) {
        return LevelParser.ParseLevel(asset);
    }
    /// <summary>
    /// Returns rows 0..value inclusive, raising any non-negative value to at least 2. For example,
    /// 1 gives 0,1,2 and 5 gives 0..5, while a negative value gives an empty list, which acts as a
    /// gap.
    /// </summary>
    private List<int> GetBlocksUpTo(int value) {
        if (value >= 0) {
            value = Mathf.Max(value, 2);
        }
        List<int> blocks = new List<int>();
        for (int i = 0; i <= value; i++)
            blocks.Add(i);
        return blocks;
    }
    public List<ColumnData> GetFlat(int height, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        for (int i = 0; i < length; i++) {
            // Builds a new list for each column, so the columns share no block lists.
            List<int> blocks = GetBlocksUpTo(height);
            columns.Add(new ColumnData(i, blocks));
        }
        return columns;
    }


    /// <summary>
    /// Climbs one row per column from min(height, 12) and stops at MAX_HEIGHT or at length. For
    /// example, height 10 with length 5 yields heights 10,11,12, which is only 3 columns.
    /// </summary>
    public List<ColumnData> GetAscending(int height, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        for (int i = 0, h = Mathf.Min(MAX_HEIGHT - 1, height); h < MAX_HEIGHT && i < length; i++, h++) {
            List<int> blocks = GetBlocksUpTo(h);
            columns.Add(new ColumnData(i, blocks));
        }
        return columns;
    }
    /// <summary>
    /// Drops one row per column from max(4, startingHeight) down to 3. For example, a start of 6
    /// with length 10 yields 6,5,4,3.
    /// </summary>
    public List<ColumnData> GetDescending(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        for (int i = 0, h = Mathf.Max(4, startingHeight); h >= 3 && i < length; i++, h--) {
            List<int> blocks = GetBlocksUpTo(h);
            columns.Add(new ColumnData(i, blocks));
        }
        return columns;
    }
    /// <summary>
    /// Rises by 1..4 rows 30% of the time and by 0..2 otherwise. The loop ends once h passes 13, so
    /// the result can be shorter than length.
    /// </summary>
    public List<ColumnData> GetRandomAscend(int height, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int i = 0;
        for (int h = Mathf.Min(MAX_HEIGHT - 1, height); h <= MAX_HEIGHT && i < length; i++) {
            List<int> blocks = GetBlocksUpTo(h);
            columns.Add(new ColumnData(i, blocks));
            if (UnityEngine.Random.value > 0.7f) {
                h += UnityEngine.Random.Range(1, 5);
            } else {
                h += UnityEngine.Random.Range(0, 3);
            }
        }
        return columns;
    }
    /// <summary>
    /// Each step lowers h by 0..4, so runs of equal height are possible. The loop stops below row 3
    /// or at length.
    /// </summary>
    public List<ColumnData> GetRandomDescend(int height, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        for (int i = 0, h = Mathf.Max(4, height); h >= 3 && i < length; i++, h -= UnityEngine.Random.Range(0, 5)) {
            List<int> blocks = GetBlocksUpTo(h);
            columns.Add(new ColumnData(i, blocks));
        }
        return columns;
    }
    /// <summary>
    /// length must be at least 2; otherwise the first half is empty and columns[columns.Count - 1]
    /// throws.
    /// </summary>
    public List<ColumnData> GetRandomMountain(int height, int length) {
        List<ColumnData> columns = GetRandomAscend(height, length / 2);
        List<int> blocks = columns[columns.Count - 1].Blocks;
        // The last entry of a GetBlocksUpTo list is its top row, so the descent starts 3 rows
        // below the peak. GetRandomDescend still raises this start to at least 4.
        int startingHeight = blocks[blocks.Count - 1] - 3;
        int middle = columns.Count;
        List<ColumnData> endpart = GetRandomDescend(startingHeight, length / 2);
        for (int i = 0; i < endpart.Count; i++) {
            var newColumn = endpart[i];
            // Shifts the descent's positions, which begin at 0, so that they follow the ascent's
            // columns.
            newColumn.Position += middle;
            columns.Add(newColumn);
        }
        return columns;
    }
    /// <summary>
    /// Solid columns are sometimes followed by a one-column gap. A gap is forced after 5 solid
    /// columns without one (diff &gt; 4) and otherwise happens with a 15% chance. Two gap pairs in
    /// a row set sameHeightCount to 2, which blocks a third.
    /// </summary>
    public List<ColumnData> GetFlatRandom(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int height = startingHeight;

        int sameHeightCount = 0;
        int diff = 0;

        // The first column uses startingHeight unclamped. Later heights change by -4..3 and are
        // clamped to 3..11, and this also runs after a gap, because continue still executes this
        // update clause.
        for (int i = 0; i < length; height += UnityEngine.Random.Range(-4, 4), height = Mathf.Max(3, height), height = Mathf.Min(11, height), i++) {
            List<int> blocks = GetBlocksUpTo(height);
            columns.Add(new ColumnData(i, blocks));

            // Skipping the last index keeps the gap column placed by i++ within the length
            // positions.
            if (i != length - 1 && sameHeightCount < 2) {
                if (diff > 4 || UnityEngine.Random.value > 0.85f) {
                    i++;
                    sameHeightCount++;
                    diff = 0;
                    columns.Add(new ColumnData(i, new List<int>()));
                    continue;
                }
            }
            sameHeightCount = 0;
            diff++;
        }
        return columns;
    }
    /// <summary>
    /// Uses the same gap rules as GetFlatRandom, but the height update below runs once per
    /// iteration whether or not a gap was added.
    /// </summary>
    public List<ColumnData> GetFlatRandomHard(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int height = startingHeight;

        int sameHeightCount = 0;
        int diff = 0;

        for (int i = 0; i < length; i++) {
            List<int> blocks = GetBlocksUpTo(height);
            columns.Add(new ColumnData(i, blocks));

            bool addedGap = false;
            if (i != length - 1 && sameHeightCount < 2) {
                if (diff > 4 || UnityEngine.Random.value > 0.85f) {
                    i++;
                    sameHeightCount++;
                    diff = 0;
                    columns.Add(new ColumnData(i, new List<int>()));
                    addedGap = true;
                }
            }
            if (!addedGap) {
                sameHeightCount = 0;
                diff++;
            }

            // Below row 8 the height rises by 1..3. From row 8 upward it falls by 2..height-3; for
            // example, from 10 it falls by 2..7, landing on 3..8, before the clamp to 3..13.
            int diffValue = UnityEngine.Random.Range(1, 4);
            if (height >= 8) {
                diffValue = UnityEngine.Random.Range(2, height - 3 + 1);
                diffValue *= -1;
            }
            height += diffValue;
            height = Mathf.Max(3, height);

            height = Mathf.Min(13, height);
        }
        return columns;
    }
    /// <summary>
    /// Each column has a floor from row 0 to currentHeight, which is capped at 5 for the first
    /// column and then re-rolled to 3..7 with no link to the previous column.
    /// </summary>
    public List<ColumnData> GetRandomSplit(int height, int length) {
        height = Mathf.Min(height, 5);
        int currentHeight = height;

        List<ColumnData> columns = new List<ColumnData>();

        for (int i = 0; i < length; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);

            // Adds 1..5 high blocks from row 10 upward. For example, roofCount 3 gives rows
            // 10,11,12.
            int roofCount = UnityEngine.Random.Range(1, 6);
            for (int xx = 0; xx < roofCount; xx++) {
                blocks.Add(xx + 10);
            }

            // With a 40% chance row 9 is appended after the higher rows, so the list is no longer
            // in ascending order.
            bool secondRoofLayer = UnityEngine.Random.value > 0.6f;
            if (secondRoofLayer) {
                blocks.Add(9);
            }

            ColumnData column = new ColumnData(i, blocks);

            columns.Add(column);

            currentHeight = UnityEngine.Random.Range(3, 8);
        }

        return columns;
    }
    /// <summary>
    /// Produces length - 1 columns, each with a floor plus blocks reaching row 16.
    /// </summary>
    public List<ColumnData> GetRandomCave(int height, int length) {
        height = Mathf.Min(height, 10);
        int currentHeight = height;

        List<ColumnData> columns = new List<ColumnData>();

        for (int i = 0; i < length - 1; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);
            int roofCount = UnityEngine.Random.Range(0, 5);
            // roofCount 0..4 fills rows 16-roofCount through 16, which is 1..5 blocks. For
            // example, 2 gives 14,15,16.
            for (int xx = 16 - roofCount; xx <= 16; xx++) {
                blocks.Add(xx);
            }

            ColumnData column = new ColumnData(i, blocks);

            columns.Add(column);

            int newY = UnityEngine.Random.Range(1, 4);
            // The step of 1..3 turns downward half the time, or always when currentHeight is 9 or
            // more, but never when currentHeight is 3 or less. The clamp then keeps later floors
            // within 3..9.
            if (UnityEngine.Random.value > 0.5f || currentHeight >= 9) {
                if (currentHeight > 3) {
                    newY *= (-1);
                }
            }
            currentHeight += newY;
            currentHeight = Mathf.Max(3, currentHeight);

            currentHeight = Mathf.Min(9, currentHeight);
        }

        return columns;
    }

    /// <summary>
    /// Alternates floor columns with runs of floorless columns. Any column, gap or not, has a 70%
    /// chance of high blocks at rows up to 16. A final solid column is appended after the loop.
    /// </summary>
    public List<ColumnData> GetRandomCaveJump(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int currentHeight = startingHeight;
        int index = 0;

        int noBlocksLeft = 0;

        for (int i = 0; i < length; i++) {
            List<int> blocks = new List<int>();
            // Stops before a gap run that, together with the floor after it, would reach past
            // length. The solid column added after the loop then ends the pattern.
            if (noBlocksLeft + i >= length) {
                break;
            }
            // A floor is placed only when the gap counter has run out. The next floor height is
            // rolled here within 3..10.
            if (noBlocksLeft <= 0) {
                blocks = GetBlocksUpTo(currentHeight);
                currentHeight += UnityEngine.Random.Range(-3, 3);
                currentHeight = Mathf.Clamp(currentHeight, 3, 10);
            }
            if (UnityEngine.Random.value < 0.7f) {
                int roofCount = UnityEngine.Random.Range(0, 5);
                for (int xx = 16 - roofCount; xx <= 16; xx++) {
                    blocks.Add(xx);
                }
            }

            columns.Add(new ColumnData(index, blocks));
            index++;

            currentHeight = Mathf.Max(3, currentHeight);
            currentHeight = Mathf.Min(11, currentHeight);

            // After a floor, Range(2,5) sets the counter to 2..4. The decrement below reduces it
            // at once, so this gives 1..3 gap columns before the next floor.
            if (i != length - 1) {
                if (noBlocksLeft <= 0) {
                    noBlocksLeft = UnityEngine.Random.Range(2, 5);
                }
            }
            noBlocksLeft--;
        }

        // Closes the pattern with a solid column at the last rolled height, at position index.
        List<int> lastblocks = GetBlocksUpTo(currentHeight);
        columns.Add(new ColumnData(index, lastblocks));

        return columns;
    }

    /// <summary>
    /// Heights swing sharply. From below 7 the height rises by 4 or 5; otherwise it falls by
    /// 4..currentHeight-4. For example, from 10 it lands on 4..6, and from 7 Range(4,4) returns 4,
    /// leaving 3.
    /// </summary>
    public List<ColumnData> GetRandomExtremeJumps(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int currentHeight = startingHeight;
        int index = 0;

        for (int i = 0; i < length - 1; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);
            columns.Add(new ColumnData(index, blocks));
            index++;

            if (currentHeight < 7) {
                currentHeight += UnityEngine.Random.Range(4, 6);
            } else {
                currentHeight -= UnityEngine.Random.Range(4, currentHeight - 3);
            }

            // Gaps are added only while at least 6 steps remain. Range(2, min(length-i-2, 5)) then
            // yields 2..4 empty columns, and each one advances both i and index.
            if (i < length - 6) {
                int emptyAmount = UnityEngine.Random.Range(2, Math.Min(length - i - 1 - 1, 5));
                for (int j = 0; j < emptyAmount; j++) {
                    columns.Add(new ColumnData(index, new List<int>()));
                    i++;
                    index++;
                }
            }
        }

        List<int> lastblocks = GetBlocksUpTo(currentHeight);
        columns.Add(new ColumnData(index, lastblocks));

        return columns;
    }

    /// <summary>
    /// Uses the same height swings and gap rules as GetRandomExtremeJumps, but each landing is two
    /// solid columns wide.
    /// </summary>
    public List<ColumnData> GetRandomExtremeJumpsEasy(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int currentHeight = startingHeight;
        int index = 0;

        for (int i = 0; i < length - 1; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);
            columns.Add(new ColumnData(index, blocks));
            index++;

            // i advances once for both solid columns, so the output can exceed length. Positions
            // follow index, so they stay consecutive.
            List<int> blocks2 = GetBlocksUpTo(currentHeight);
            columns.Add(new ColumnData(index, blocks2));
            index++;

            if (currentHeight < 7) {
                currentHeight += UnityEngine.Random.Range(4, 6);
            }
            else {
                currentHeight -= UnityEngine.Random.Range(4, currentHeight - 3);
            }

            if (i < length - 6) {
                int emptyAmount = UnityEngine.Random.Range(2, Math.Min(length - i - 1 - 1, 5));
                for(int j = 0; j < emptyAmount; j++) {
                    columns.Add(new ColumnData(index, new List<int>()));
                    i++;
                    index++;
                }
            }
        }

        List<int> lastblocks = GetBlocksUpTo(currentHeight);
        columns.Add(new ColumnData(index, lastblocks));

        return columns;
    }

    /// <summary>
    /// Heights change by -3..2 and are clamped to 3..11. Gaps are 1..4 empty columns, added while
    /// at least 6 steps remain, and a solid column closes the pattern.
    /// </summary>
    public List<ColumnData> GetRandomJump(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int currentHeight = startingHeight;
        int index = 0;

        for (int i = 0; i < length - 1; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);
            columns.Add(new ColumnData(index, blocks));
            index++;

            currentHeight += UnityEngine.Random.Range(-3, 3);
            currentHeight = Mathf.Max(3, currentHeight);
            currentHeight = Mathf.Min(11, currentHeight);

            if (i < length - 6) {
                int emptyAmount = UnityEngine.Random.Range(1, Math.Min(length - i - 1 - 1, 5));
                for (int j = 0; j < emptyAmount; j++) {
                    columns.Add(new ColumnData(index, new List<int>()));
                    i++;
                    index++;
                }
            }
        }

        List<int> lastblocks = GetBlocksUpTo(currentHeight);
        columns.Add(new ColumnData(index, lastblocks));

        return columns;
    }
    /// <summary>
    /// Each landing is two solid columns, followed by a height step of 1..3 that turns downward
    /// half the time. Heights are clamped to 3..11.
    /// </summary>
    public List<ColumnData> GetRandomJumpEasy(int startingHeight, int length) {
        List<ColumnData> columns = new List<ColumnData>();
        int currentHeight = startingHeight;
        int index = 0;

        for (int i = 0; i < length - 1; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);
            
            columns.Add(new ColumnData(index, blocks));
            index++;

            // Adds the same List<int> instance as the previous column, so the two columns share
            // one block list.
            columns.Add(new ColumnData(index, blocks));
            index++;

            // Accounts for the second solid column so that i tracks the columns consumed.
            i++;

            int newY = UnityEngine.Random.Range(1, 4);
            if (UnityEngine.Random.value > 0.5f || currentHeight >= 13) {
                if (currentHeight > 1) {
                    newY *= (-1);
                }
            }
            currentHeight += newY;
            currentHeight = Mathf.Max(3, currentHeight);
            currentHeight = Mathf.Min(11, currentHeight);

            if (i < length - 6) {
                int emptyAmount = UnityEngine.Random.Range(1, Math.Min(length - i - 1 - 1, 5));
                for (int j = 0; j < emptyAmount; j++) {
                    columns.Add(new ColumnData(index, new List<int>()));
                    i++;
                    index++;
                }
            }
        }

        List<int> lastblocks = GetBlocksUpTo(currentHeight);
        columns.Add(new ColumnData(index, lastblocks));

        return columns;
    }

    /// <summary>
    /// Fills positions 0..endingIndex-4 with random heights (rolls of 0..12, raised to at least 2
    /// by GetBlocksUpTo) and leaves positions endingIndex-3..endingIndex-1 empty. A stepped descent
    /// then starts at endingIndex.
    /// </summary>
    public List<ColumnData> GetPowerupEnding(int startingHeight, int endingIndex) {
        List<ColumnData> columns = new List<ColumnData>();
        int index = 0;

        for (int i = index; i < endingIndex - 3; i++) {
            List<int> blocks = GetBlocksUpTo(UnityEngine.Random.Range(0, 13));
            columns.Add(new ColumnData(i, blocks));
        }

        // The descent starts 2 rows below startingHeight, but never below row 3.
        int currentHeight = Mathf.Max(startingHeight - 2, 3);

        // The length grows with time scale: a scale of 1 gives 10 columns, 1.5 gives 15, and 3
        // gives 20.
        int totalCount = 10 + (int)(Time.timeScale / 1.5f) * 5;
        // Spreads the columns over the rows down to row 3. If totalCount is smaller than the
        // divisor, as with 10 columns from height 13, the result is 0 and the height drops on
        // every column.
        int perHeightCount = totalCount / (1 + (currentHeight - 3));
        // Starting the counter at perHeightCount makes the first decrement happen right after the
        // first column. For example, with 10 columns from height 5 and perHeightCount 3, the
        // heights are 5, 4,4,4, 3,3,3, 2,2,2.
        int decreasingCount = perHeightCount;

        for (int i = 0; i < totalCount; i++) {
            List<int> blocks = GetBlocksUpTo(currentHeight);
            columns.Add(new ColumnData(i + endingIndex, blocks));
            decreasingCount++;
            if (decreasingCount >= perHeightCount) {
                decreasingCount = 0;
                currentHeight -= 1;
            }
        }

        return columns;
    }


    /// <summary>
    /// Reads AllPatterns, so Initialize must have run first.
    /// </summary>
    public int PatternCount() {
        return AllPatterns.Count;
    }
}
