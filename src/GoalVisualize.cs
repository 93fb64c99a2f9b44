/*
 * Shows one goal with its icon, a number and an ok or fail marker chosen by whether actualValue
 * reached neededValue.
 */
using UnityEngine;

public class GoalVisualize : MonoBehaviour 
{
	public UILabel label;
	public UISprite sprite;
	public GameObject okSprite;
	public GameObject falseSprite;
	
	public void InitializeGoal(int actualValue, int neededValue, string spriteLogo, bool showWhatHaveDone)
	{
		if (showWhatHaveDone)
		{		
			// In done mode the label shows what remains, e.g. 3 of 10 shows 7, and the full target
			// once it is met.
			label.text = actualValue >= neededValue ? neededValue.ToString() : (neededValue - actualValue).ToString();
		}
		else
		{	
			label.text = neededValue.ToString();
		}
		
		sprite.spriteName = spriteLogo;
		okSprite.SetActive(actualValue >= neededValue);
		falseSprite.SetActive(actualValue < neededValue);
	}
}
