/*
 * Fills an info panel with a title, body text, and a copy of the object's view placed under
 * objPosition at 1.4× scale.
 */
using UnityEngine;

public class InfoBlock: MonoBehaviour {
	public UILabel nameOf;
	public GameObject objPosition;
	public UILabel text;

	public void InitializeInfoBlock(string _name, BaseObject obj, string _text) {
		this.nameOf.text = _name;
		GameObject view = NGUITools.AddChild(this.objPosition, obj.view);
		view.transform.localScale = Vector3.one * 1.4f;
		this.text.text = _text;
	}
}
