/*
 * Shows a countdown goal whose label holds the remaining value. A Value of zero or less clears the
 * label, marks the goal Achieved and reveals the check. TickLabelAndCheck pops the label to double
 * size and back, and pops the check only the first time it is visible.
 */
using UnityEngine;

public class GoalWithoutCheckVisualize : MonoBehaviour 
{
	public UILabel label;
	public UISprite sprite;
	public GameObject check;
	
	bool checkShownOneTime = false;
	
	int _value;
	
	public string Name
	{
		get;
		set;
	}
	
	public void InitializeGoal(int actualValue, string spriteLogo)
	{
		label.text = actualValue.ToString();
		sprite.spriteName = spriteLogo;
		
		Value = actualValue;
	}
	
	public int Value
	{
		get { return _value; }
		set 
		{
			_value = value;
			
			if (value > 0)
			{
				label.text = value.ToString();
				Achieved = false;
				
				if(check != null)
					check.SetActive(false);
			}
			else
			{
				label.text = string.Empty;
				Achieved = true;
				
				if(check != null)
					check.SetActive(true);
			}
		}
	}
	
	public bool Achieved
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Runs when the label's enlarge tween finishes and shrinks both label and check back to normal
	/// scale.
	/// </summary>
	void OnScaledOut()
	{
		if (label != null)
			TweenScale.Begin(label.gameObject, 0.2f, Vector3.one);
		
		if (check != null)
			TweenScale.Begin(check, 0.2f, Vector3.one);
	}
	
	public void TickLabelAndCheck()
	{
		if (label != null)
		{
			TweenScale scale = TweenScale.Begin(label.gameObject, 0.2f, Vector3.one * 2);
			scale.AddOnFinished(OnScaledOut);
		}
		
		// checkShownOneTime limits the check pulse to one time.
		if (check != null && check.activeSelf && !checkShownOneTime)
		{
			TweenScale.Begin(check, 0.2f, Vector3.one * 2);
			checkShownOneTime = true;
		}
	}
}
