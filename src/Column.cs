/*
 * Builds one column of terrain blocks from ColumnData, placing each listed row index at 115 units
 * per row at the column's X. It can remove every block it made, or report how high the unbroken
 * stack from the ground reaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Column {
    public List<BlockController> AllBlocks = new List<BlockController>();
    public float Position;
    public int ColumnNumber;
    private ColumnData columnData;

    public Column(ColumnData columnData, int columnNumber, float xPosition, Transform parent) {
        this.columnData = columnData;
        this.ColumnNumber = columnNumber;
        this.Position = xPosition;

        foreach (int block in columnData.Blocks) {
            BlockController block2 = PrefabManager.Instance.GetBlockPrefab();
            block2.Init(new Vector3(xPosition, block * 115), BackgroundManager.Instance.GetCurrentBackground());
            block2.transform.SetParent(parent);

            AllBlocks.Add(block2);
        }
    }

    public void Destroy(bool silent = false) {
        foreach(BlockController block in AllBlocks) {
            block.Destroy(silent);
        }
    }

    public int GetHighestPosition() {
        // Returns the top row of the unbroken run from row 0: rows [0,1,2,5] give 2, [1,2] give 0
        // because row 0 is empty, and an empty list gives 0.
        if (columnData.Blocks.Count == 0) {
            return 0;
        }
        
        int curBlock = columnData.Blocks[0];
        int bestBlock;
        if (curBlock == 0) {
            bestBlock = 0;
        } else {
            return 0;
        }

        for (int j = 0; j < columnData.Blocks.Count; j++) {
            // A jump of two or more rows ends the run; duplicate rows differ by 0 and continue it.
            if (columnData.Blocks[j] - curBlock >= 2) {
                return bestBlock;
            } else {
                curBlock = columnData.Blocks[j];
                bestBlock = curBlock;
            }
        }

        return bestBlock;
    }
}

public struct ColumnData {
    public int Position;
    public List<int> Blocks;

    public ColumnData(int position, List<int> blocks) {
        Position = position;
        Blocks = blocks;
        // Sorts the passed list in place, so GetHighestPosition scans rows in ascending order.
        blocks.Sort();
    }
}
