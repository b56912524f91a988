/*
 * Builds and maintains the scrolling level as a list of columns placed 115 units apart in x,
 * adding patterns at the right end and removing them from the left. A running columnCount gives
 * each new column its absolute index, random gaps separate patterns, and stars are placed whenever
 * columnCount passes nextStar. During a powerup, an end position recorded by SetEndPowerupPosition
 * switches generation to an ending pattern. The collision queries scan every block for the nearest
 * surface below, above or to the right of a point.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {
    private const int MIN_PATTERN_LENGTH = 6;
    private const int PATTERN_LENGTH = 20;

    public static LevelManager Instance;
    public Transform BlocksParent;

    private List<Column> allColumns;
    private List<StarController> allStars;
    /// <summary>
    /// Column indexes start at -15, so the first pattern begins 15 columns (-1725 units) left of x
    /// 0.
    /// </summary>
    private int columnCount = -15;
    private int nextStar;
    private bool powerupActive;
    private Vector3 endPowerupPosition;

    void Awake() {
        Instance = this;
        allColumns = new List<Column>();
        allStars = new List<StarController>();
        // Random.value lies in [0, 1], so the first star falls due between column 32 and column
        // 72.
        nextStar = (int)((0.4f + Random.value / 2f) * 80f);
    }

    private void Start() {
    }

    public bool ShouldAddMoreBlocks() {
        return false;
    }

    /// <summary>
    /// Finds the column with the highest Position by linear scan. Returns null when no columns
    /// exist.
    /// </summary>
    public Column GetLastColumn() {
        Column lastColumn = null;

        foreach (Column column in allColumns) {
            if (lastColumn == null || column.Position > lastColumn.Position) {
                lastColumn = column;
            }
        }

        return lastColumn;
    }

    /// <summary>
    /// Adds the starting requirements for the level.
    /// Automatically called from the start
    /// </summary>
    public void AddNewStartingBlocks() {
        
        List<ColumnData> pattern = CreateLevelManager.Instance.GetRandomStartingPattern(3, 6);

        // Add each column, increasing the column number by 1 every time
        foreach (ColumnData data in pattern) {
            // Each column's absolute index is columnCount plus its offset within the pattern. Its
            // x is that index × 115.
            int position = columnCount + data.Position;
            Column newColumn = new Column(data, position, position * 115f, BlocksParent);
            allColumns.Add(newColumn);
        }

        // The next batch starts immediately after this one when the pattern's positions run from 0
        // to Count-1.
        columnCount += pattern.Count;
    }

    public void AddTutorialStar() {
        StarController star = PrefabManager.Instance.GetStarController();
        star.Init(new Vector3(910f, 625f));
        allStars.Add(star);
        // Int Random.Range excludes its upper bound, so the next star is 80–119 columns further
        // on.
        nextStar += 80 + Random.Range(0, 40);
    }

    public void AddNewBlocks(TextAsset fromAsset = null) {
        Column lastColumn = GetLastColumn();
        int lastHeight = 4;
        int newHeight = 4;
        bool powerupEnding = false;
        
        // calculate new height
        if (lastColumn != null) {
            lastHeight = GetLastColumn().GetHighestPosition();
        }
        
        // A high previous column, above 8, drops by 5–8 blocks. Otherwise the height moves from 4
        // below to 2 above. The result is clamped to 3–12, so a last height of 10 gives 2–5, which
        // becomes 3–5.
        if (lastHeight > 8) {
            newHeight = Random.Range(lastHeight - 8, lastHeight - 4);
        } else {
            newHeight = Random.Range(lastHeight - 4, lastHeight + 3);
        }

        newHeight = Mathf.Min(newHeight, 12);
        newHeight = Mathf.Max(newHeight, 3);

        // get columndata
        List<ColumnData> pattern = null;

        // check if the powerup should end
        if (powerupActive && lastColumn.Position + 3680f > endPowerupPosition.x) {
            powerupActive = false;
            pattern = CreateLevelManager.Instance.GetPowerupEnding((int)(endPowerupPosition.y / 115f),
                (int)(endPowerupPosition.x / 115f) - lastColumn.ColumnNumber - 4);
            powerupEnding = true;
        } else if (fromAsset != null) {
            pattern = CreateLevelManager.Instance.GetColumnsFromTextAsset(fromAsset);
        } else {
            // Random patterns are 6 to 20 columns long, matching MIN_PATTERN_LENGTH and
            // PATTERN_LENGTH.
            pattern = CreateLevelManager.Instance.GetRandomPattern(newHeight, UnityEngine.Random.Range(6, 21));
        }


        // insert random blank spaces
        if (!powerupEnding && lastColumn != null) {
            // No gap goes before the very first pattern or before a powerup ending.
            addRandomGap(newHeight, lastHeight);
        }

        foreach (ColumnData data in pattern) {
            int position = columnCount + data.Position;
            Column newColumn = new Column(data, position, position * 115f, BlocksParent);
            allColumns.Add(newColumn);
        }

        columnCount += pattern.Count;

        // The star height is in block rows, starting from PATTERN_LENGTH (20). Tall patterns may
        // place it 6 rows lower, and otherwise it usually sits 9 rows above the pattern. It is
        // clamped to 5–16, so a leftover 20 becomes 16 and a pattern height of 10 minus 6 becomes
        // 5.
        if (columnCount >= nextStar) {
            Column lastPattern = allColumns[allColumns.Count - 1];
            int patternHeight = lastPattern.GetHighestPosition();
            
            
            // height of star
            int highestPosition = PATTERN_LENGTH;
            if (patternHeight >= 8 && Random.value > 0.4f) {
                if (Random.value > 0.4f) {
                    highestPosition = patternHeight - 6;
                }
            } else if (Random.value > 0.35f) {
                highestPosition = patternHeight + 9;
            } else {
                highestPosition = patternHeight + Random.Range(-1, 9);
            }
            
            highestPosition = Mathf.Min(highestPosition, 16);
            highestPosition = Mathf.Max(5, highestPosition);

            // init new star
            StarController star = PrefabManager.Instance.GetStarController();
            // The star sits two column spacings (230 units) past the newest column.
            star.Init(new Vector3(lastPattern.Position + 230f, 115f * highestPosition));
            allStars.Add(star);
            nextStar += 80 + Random.Range(0, 40);
        }
    }

    private void addRandomGap(int newHeight, int lastHeight) {
        int gapLength = 1;
        // Rising by more than one row gives a 2–3 column gap, level or rising by one gives 3–4,
        // and falling gives 3–5. For example, new height 7 after 4 gives 2–3.
        if (newHeight > lastHeight + 1) {
            gapLength = UnityEngine.Random.Range(2, 4);
        } else if (newHeight >= lastHeight) {
            gapLength = UnityEngine.Random.Range(3, 5);
        } else {
            gapLength = UnityEngine.Random.Range(3, 6);
        }

        for (int i = 0; i < gapLength; i++) {
            // Each gap is an empty column that still takes up a column index.
            Column newColumn = new Column(new ColumnData(i, new List<int>()), columnCount, columnCount * 115f, BlocksParent);
            allColumns.Add(newColumn);
            columnCount++;
        }
    }

    /// <summary>
    /// Finds the closest bottom collision for a particular position on the player.
    /// </summary>
    /// <param name="position">The position on the player</param>
    /// <returns></returns>
    public CollisionData GetClosestBottomCollision(Vector3 position) {
        float bestBottomValue = float.MinValue;
        bool bottomCollision = false;
        foreach (Column column in allColumns) {
            foreach (BlockController block in column.AllBlocks) {
                Vector3 blockPosition = block.gameObject.transform.position;
                // A block counts when it is within 97.5 units horizontally and its top (y + 57.5,
                // half the column spacing) is below the point. The highest such top wins. With no
                // match, IsCollision is false and y stays float.MinValue.
                if (blockPosition.x - position.x < 97.5f
                    && position.x - blockPosition.x < 97.5f
                    && blockPosition.y + 57.5f < position.y) {
                    bestBottomValue = Mathf.Max(bestBottomValue, blockPosition.y + 57.5f);
                    bottomCollision = true;
                }
            }
        }

        return new CollisionData(bottomCollision, new Vector2(position.x, bestBottomValue));
    }

    /// <summary>
    /// Finds the closest top collision for a particular position on the player.
    /// </summary>
    /// <param name="position">The position on the player</param>
    /// <returns></returns>
    public CollisionData GetClosestTopCollision(Vector3 position) {
        bool topCollision = false;
        float bestTopValue = float.MaxValue;

        foreach (Column column in allColumns) {
            foreach (BlockController block in column.AllBlocks) {
                Vector3 blockPosition = block.gameObject.transform.position;

                // This mirrors the bottom search. Among block undersides above the point, the
                // lowest wins. With no match, y stays float.MaxValue.
                if (blockPosition.x - position.x < 97.5f
                    && position.x - blockPosition.x < 97.5f
                    && blockPosition.y - 57.5f > position.y) {
                    bestTopValue = Mathf.Min(bestTopValue, blockPosition.y - 57.5f);
                    topCollision = true;
                }
            }
        }
        return new CollisionData(topCollision, new Vector2(position.x, bestTopValue));
    }

    /// <summary>
    /// Gets the closest right collision for a particular position on the player.
    /// </summary>
    /// <param name="position">The position on the player.</param>
    /// <returns></returns>
    public CollisionData GetClosestRightCollision(Vector3 position) {
        float bestRightValue = float.MaxValue;
        bool rightCollision = false;

        foreach (Column column in allColumns) {
            foreach (BlockController block in column.AllBlocks) {
                Vector3 blockPosition = block.gameObject.transform.position;

                // A block counts when its centre is at most 97.5 above, or less than 86 below, the
                // point, and its left face is at least 40 units to the right. The nearest left
                // face is returned.
                if (blockPosition.y - position.y <= 97.5f
                    && position.y - blockPosition.y < 71.5f + 14.5f
                    && blockPosition.x - 57.5f >= position.x + 40) {
                    bestRightValue = Mathf.Min(bestRightValue, blockPosition.x - 57.5f);
                    rightCollision = true;
                }
            }
        }
        return new CollisionData(rightCollision, new Vector2(bestRightValue, position.y));
    }

    public void RemoveOffscreenColumns(float threshold) {
        // Iterating backwards keeps indexes valid while columns are removed.
        for (int i = allColumns.Count - 1; i >= 0; i--) {
            Column current = allColumns[i];
            if (current.Position < threshold) {
                allColumns.Remove(current);
                current.Destroy(true);
            }
        }
    }

    public void CheckPowerupCollisions(PlayerController player) {
        for (int i = allStars.Count - 1; i >= 0; i--) {
            StarController power = allStars[i];
            if (player.IsCollision(power)) {
                allStars.Remove(power);
                power.Destroy();

                // Each star hit starts a powerup, which in turn calls SetEndPowerupPosition here.
                GameManager.Instance.PlayerPowerup();
            }
        }
    }

    public void CheckPowerupWallCollisions(PlayerController player) {
        foreach (Column column in allColumns) {
            // Blocks the powerup player touches are taken out of their column and destroyed. The
            // backward loop keeps removal consistent with the index.
            for (int i = column.AllBlocks.Count - 1; i >= 0; i--) {
                BlockController block = column.AllBlocks[i];
                if (player.IsPowerupCollision(block)) {
                    column.AllBlocks.Remove(block);
                    block.Destroy(false);
                }
            }
        }
    }

    public void SetEndPowerupPosition(Vector3 endPosition) {
        powerupActive = true;
        endPowerupPosition = endPosition;

        // if the powerup overlaps a star, remove the star generation
        nextStar = (int) (endPosition.x / 115) + 80;
    }
}

public struct CollisionData {
    public bool IsCollision;
    public Vector3 CollisionLocation;

    /// <summary>
    /// Callers pass a Vector2, which converts to a Vector3 with z set to 0.
    /// </summary>
    public CollisionData(bool isCollision, Vector3 location) {
        IsCollision = isCollision;
        CollisionLocation = location;
    }
}
