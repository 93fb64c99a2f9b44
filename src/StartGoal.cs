/*
 * One row of the start-goals popup: an icon, an action text and a count. The Value setter shows
 * positive counts and leaves zero or negative ones blank, overriding the text InitializeGoal set
 * just before.
 */
using UnityEngine;

public class StartGoal : MonoBehaviour
{
    public UILabel label;
    public UISprite sprite;

    public UILabel commandLabel;

    public void InitializeGoal(int actualValue, string spriteLogo, string command)
    {
        label.text = actualValue.ToString();
        sprite.spriteName = spriteLogo;

        Value = actualValue;

        commandLabel.text = command;
    }

    public int Value
    {
        set
        {
            if (value > 0)
            {
                label.text = value.ToString();
            }
            else
            {
                label.text = string.Empty;
            }
        }
    }
}
