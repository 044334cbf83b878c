/*
 * At Start, sets the attached UILabel to a fixed version string, replacing the DefaultText value
 * it began with.
 */
using UnityEngine;

public class VersionDisplay : MonoBehaviour {

    public const string DefaultText = "Build Date 02/10/2016 18:45:15.4742";

	void Start () 
	{
        string version = DefaultText;
        version = "Version 1.0.2";
        this.GetComponent<UILabel>().text = version;
    }
}
