/// <summary>
/// Closes itself first, then calls the inherited onChoice1 for OK or onChoice2 for Later, when set.
/// </summary>
public class RateUsPopup : Popup
{
	public void OnClickOkButton()
	{
		PopupStack.Instance.ClosePopup ();
		if (this.onChoice1 != null)
		{
			this.onChoice1 ();
		}
	}
	
	public void OnClickLaterButton()
	{
		PopupStack.Instance.ClosePopup ();
		if (this.onChoice2!=null)
		{
			this.onChoice2();    
		}
	}
}
