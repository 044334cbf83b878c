/*
 * Base class for the menu panels that UIManager switches between. Show activates the panel and
 * records the matching UIManager state by exact runtime type, so a further subclass of PartyUI
 * would set no state. Hide deactivates it and resets the state to None. Both run the callback
 * synchronously when one is given.
 */
using UnityEngine;

public abstract class UIScene : MonoBehaviour
{
    public abstract void Initial();
    
    
    public virtual void OnClick(GameObject go)
    {

    }

    public virtual void Show(System.Action callback)
    {
        this.gameObject.SetActive(true);
        
        System.Type type = GetType();
        if (typeof(PartyUI) == type)
        {
            UIManager.Instance.CurrentState = UIManager.State.PartyUI;
        }
        else if (typeof(StatusUI) == type)
        {
            UIManager.Instance.CurrentState = UIManager.State.StatusUI;
        }
        else if (typeof(MissionUI) == type)
        {
            UIManager.Instance.CurrentState = UIManager.State.MissionUI;
        }
        else if (typeof(OptionUI) == type)
        {
            UIManager.Instance.CurrentState = UIManager.State.OptionUI;
        }

        if (callback != null)
        {
            callback();
        }
    }

    public virtual void Hide(System.Action callback)
    {
        this.gameObject.SetActive(false);

        UIManager.Instance.CurrentState = UIManager.State.None;
        if (callback != null)
        {
            callback();
        }

    }

    protected abstract void AfterBaseShow();
    protected abstract void AfterBaseHide();
}
