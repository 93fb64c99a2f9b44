/*
 * One shop tab: it shows or hides its target content and marks itself with a colored background
 * and a selector sprite; clicks go to the single registered callback.
 */
using UnityEngine;

public class TabItem : MonoBehaviour
{

  public UISprite spriteBackground;

  public UISprite selectorSprite;
  public GameObject tabTarget;

  public delegate void CallbackHandler(TabItem tab);
  private CallbackHandler click;

  private Color32 notActiveColor = new Color32(255, 255, 255, 255);
  private Color32 activeColor = new Color32(151, 181, 11, 255);

  public virtual CallbackHandler onClick
  {
    get { return this.click; }
    set { this.click = value; }
  }

  public void RegisterCallBack(CallbackHandler callback)
  {
    onClick = callback;
  }

  public void ActivateTab(bool isActive = false)
  {
    // With no target, the tab's look is left as it is.
    if (tabTarget == null)
    {
      return;
    }

    tabTarget.SetActive(isActive);

    if (isActive)
    {
      spriteBackground.color = activeColor;
      selectorSprite.gameObject.SetActive(true);
    }
    else
    {
      spriteBackground.color = notActiveColor;
      selectorSprite.gameObject.SetActive(false);
    }
  }

  public void OnClick()
  {
    if (onClick != null)
    {
      onClick(this);

    }
  }
}
