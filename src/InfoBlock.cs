using UnityEngine;

public class InfoBlock: MonoBehaviour {
	public UILabel nameOf;
	public GameObject objPosition;
	public UILabel text;

	public void InitializeInfoBlock(string _name, BaseObject obj, string _text) {
		GameObject gameObject;
		this.nameOf.text = _name;
		gameObject = NGUITools.AddChild(this.objPosition, obj.view);
		gameObject.transform.localScale = Vector3.one * 1.4f;
		this.text.text = _text;
	}
}
