/*
 * Displays the shared static logs string when the view is prefilled.
 */
using UnityEngine;

public class LogView : BaseView 
{
	public static string logs;
	
	public UILabel label;
	
	protected override void PrefillView()
	{
		base.PrefillView();
		label.text = logs;
	}
}
