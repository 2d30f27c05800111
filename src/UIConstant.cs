/*
 * Fills the attached NGUI widget from ConstantManager by key: a label's text, an input's default
 * text, or a sprite name. It refreshes at Start if the manager exists, and again when
 * OnLoadingConstant is received.
 */
using UnityEngine;

/// <summary>
/// 常量值。
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class UIConstant : MonoBehaviour
{
	public string key;
	
	void OnLoadingConstant(ConstantManager con)
	{
		RefreshConstant();
	}

	void Start()
	{
		if (ConstantManager.instance != null)
		{
			RefreshConstant();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// 更新 label
	/// </summary>
	public void RefreshConstant()
	{
		if (ConstantManager.instance == null)
		{
			return;
		}
		
		ConstantManager constantManager = ConstantManager.instance;
		
		UIWidget widget = GetComponent<UIWidget>();
		UILabel label = widget as UILabel;
		UISprite sprite = widget as UISprite;
		
		// An empty key is taken from the label's current text, so the label's existing text serves
		// as the key and is kept for later refreshes.
		if (string.IsNullOrEmpty(key) && label != null)
		{
			key = label.text;
		}
		
		string text = string.IsNullOrEmpty(key) ? string.Empty : constantManager.Get(key).ToString();
		
		
		if (label != null)
		{
			// When the label belongs to a UIInput, the value becomes the input's default text
			// rather than the label text.
			UIInput input = NGUITools.FindInParents<UIInput>(label.gameObject);
			if (input != null && input.label == label)
			{
				input.defaultText = text;
			}
			else
			{
				label.text = text;
			}
		}
		else if (sprite != null)
		{
			sprite.spriteName = text;
			sprite.MakePixelPerfect();
		}
		
	}
	
	
}
