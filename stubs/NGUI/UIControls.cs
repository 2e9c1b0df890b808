// Stand-in for NGUI's controls: UIProgressBar, UIToggle (groups), UIInput, UITextList, UIButton, UIButtonScale and UIEventTrigger; their event lists call their targets as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	static UIProgressBar current;

	[SerializeField] UIWidget mFG;
	[SerializeField] float mValue = 1f;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary> The filled part; a bar always has one, so a blank bar gets a plain sprite child. </summary>
	public UIWidget foregroundWidget
	{
		// A missing foreground is built here as a new UISprite child on the bar's layer, while
		// NGUI's getter only returns the field, which may be null.
		get
		{
			if (mFG == null)
			{
				var go = new GameObject("Foreground");
				go.layer = gameObject.layer;
				go.transform.SetParent(transform, false);
				mFG = go.AddComponent<UISprite>();
			}
			return mFG;
		}
		set { mFG = value; }
	}

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	public float alpha
	{
		get { return foregroundWidget.alpha; }
		set { foregroundWidget.alpha = value; }
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> s_list = new List<UIToggle>();
	static UIToggle current;

	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool instantTween;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool m_init, m_active;

	void Init()
	{
		if (m_init) return;
		m_init = true;
		m_active = startsActive;
		s_list.Add(this);
		if (activeSprite != null) activeSprite.alpha = m_active ? 1f : 0f;
	}

	void Awake() { Init(); }
	void OnDestroy() { s_list.Remove(this); }

	/// <summary> Setting it notifies; a toggle in a group can't be turned off this way unless optionCanBeNone. </summary>
	public bool value
	{
		get { Init(); return m_active; }
		set
		{
			Init();
			if (group == 0 || value || optionCanBeNone) Set(value, true);
		}
	}

	public void Set(bool state) { Set(state, true); }
	public void Set(bool state, bool notify)
	{
		Init();
		if (m_active == state) return;
		if (state && group != 0)
			foreach (UIToggle t in s_list.ToArray())
				if (t != this && t != null && t.group == group && t.m_active) t.Set(false, notify);
		m_active = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify && current == null)
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIInput : MonoBehaviour
{
	static UIInput current;
	static UIInput selection;

	public UILabel label;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	/// <summary> Setting a different text updates the label and calls onChange. </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			UILabel l = label != null ? label : GetComponentInChildren<UILabel>();
			if (l != null) l.text = value;
			UIInput before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set { if (value) selection = this; else if (selection == this) selection = null; }
	}

	/// <summary> What typing the text gives: no more than characterLimit characters. </summary>
	internal void Type(string text)
	{
		if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
		value = text;
	}
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;

	readonly List<string> m_paragraphs = new List<string>();

	public void Add(string text)
	{
		m_paragraphs.Add(text);
		while (paragraphHistory > 0 && m_paragraphs.Count > paragraphHistory) m_paragraphs.RemoveAt(0);
		Rebuild();
	}

	public void Clear()
	{
		m_paragraphs.Clear();
		Rebuild();
	}

	void Rebuild()
	{
		UILabel l = textLabel != null ? textLabel : GetComponent<UILabel>();
		if (l != null) l.text = string.Join("\n", m_paragraphs);
	}
}

public class UIButton : MonoBehaviour
{
	static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// Reads and writes only the component's enabled flag in this stub, while NGUI's also looks at
	/// the button's collider and switches it.
	/// </summary>
	public bool isEnabled { get { return enabled; } set { enabled = value; } }

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

/// <summary>
/// Holds the duration only, and nothing scales on hover or press, unlike NGUI's, which scales its
/// target.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public float duration = 0.2f;
}

public class UIEventTrigger : MonoBehaviour
{
	static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}
