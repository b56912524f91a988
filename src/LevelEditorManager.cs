/*
 * On Awake, unpins five SRDebug options by name, taking them off the pinned debug panel in this
 * scene; Start and Update do nothing.
 */
using UnityEngine;

public class LevelEditorManager : MonoBehaviour
{
    private void Awake()
    {
        #region Debug
        SRDebug.Instance.UnpinOption("PowerupToggle");
        SRDebug.Instance.UnpinOption("ContinueToggle");
        SRDebug.Instance.UnpinOption("ResetGame");
        SRDebug.Instance.UnpinOption("AutoLevel");
        SRDebug.Instance.UnpinOption("Invincible");
        #endregion
    }

    private void Start () {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
