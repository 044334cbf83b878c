/*
 * Mirrors this component's enable state onto another object: enabling it activates the target, and
 * disabling it deactivates the target. isReverse flips both actions.
 */
using UnityEngine;

public class AutoActive : MonoBehaviour 
{

    public Transform targetObject;
    public bool isReverse;
    public bool enableOnly;
    public bool disableOnly;

    void OnEnable()
    {
        if (targetObject != null)
        {
            // Setting only enableOnly skips the OnDisable change, and setting only disableOnly
            // skips this one. Setting both acts the same as setting neither.
            if (enableOnly || !disableOnly)	
            {
                targetObject.gameObject.SetActive(!isReverse);
            }            
        }
    }

    void OnDisable()
    {
        if (targetObject != null)
        {
            if (!enableOnly || disableOnly)	
            {
                targetObject.gameObject.SetActive(isReverse);
            }
        }
    }
}
