/*
 * Holds shared screen width and height and a block-height limit.
 */
using UnityEngine;

public class MyScreen {

    public const int MaxBlockHeight = 16;
    public static float Width;
    public static float Height;
    
}
