using UnityEngine;
using TMPro;

public class ApplicationVersionController : MonoBehaviour
{
    public VersionCodeScriptable VersionCode;
    // Start is called before the first frame update
    void Start()
    {
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    string getVersionString()
    {

    #if UNITY_IOS
    return "iOS:" + Application.version + "." + VersionCode.Version;
    #else
    return "Android:" + Application.version;
    #endif
    }

}
