using UnityEngine;

/// <summary>
/// Empty class; holds no members.
/// </summary>
public class Enums {
}
