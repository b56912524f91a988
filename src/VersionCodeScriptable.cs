/*
 * Editor-creatable asset, under the Debug menu, holding one version string.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "VersionCodeObject", menuName = "Debug/VersionCode", order = 1)]
public class VersionCodeScriptable : ScriptableObject {
    public string Version;
}
