// Stand-in for 2D Toolkit (tk2d): UI items and controls. There is no touch input here: the host
// taps an item with tk2dUIItem.SimulateClick(); the controls keep the values the code sets.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";
	public bool registerPressFromChildren;
	public Transform[] editorExtraBounds = new Transform[0];
	public Transform[] editorIgnoreBounds = new Transform[0];

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	// A tap on this item, as a real touch down and up inside it would give: down, up, click,
	// release, each raising its event, then its ...UIItem event, then sending its message (with
	// this item as argument) to sendMessageTarget when a method name is set. An item that is
	// disabled or not active in the hierarchy cannot be tapped.
	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		Raise(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
		Raise(OnUp, OnUpUIItem, SendMessageOnUpMethodName);
		Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
	}

	void Raise(Action handler, Action<tk2dUIItem> itemHandler, string methodName)
	{
		if (handler != null)
			handler();
		if (itemHandler != null)
			itemHandler(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

// A click on its item flips IsOn and sends SendMessageOnToggleMethodName to sendMessageTarget;
// setting IsOn in code does not.
public class tk2dUIToggleControl : tk2dUIBaseItemControl
{
	public tk2dTextMesh descriptionTextMesh;
	public bool IsOn;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";

	void OnEnable()
	{
		if (uiItem)
			uiItem.OnClick += Toggle;
	}

	void OnDisable()
	{
		if (uiItem)
			uiItem.OnClick -= Toggle;
	}

	void Toggle()
	{
		IsOn = !IsOn;
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
			sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

public class tk2dUIScrollbar : MonoBehaviour
{
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength;
	public float VisibleAreaLength;
	public bool allowScrollWheel = true;
	public bool allowSwipeScrolling = true;
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1f, 1f);
}

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dTextMesh inputLabel;
	public tk2dTextMesh emptyDisplayLabel;
	public string emptyDisplayText = "";
	public GameObject selectedStateGO;
	public GameObject unSelectedStateGO;
	public GameObject cursor;
	public float fieldLength = 1f;
	public int maxCharacterLength = 30;
	public bool isPasswordField;

	public event Action<tk2dUITextInput> OnTextChange;

	string text = "";

	public bool IsFocus { get; set; }

	// Setting the text (as typing would) shows it on the input label and raises OnTextChange.
	public string Text
	{
		get { return text; }
		set
		{
			string newText = value ?? "";
			if (newText.Length > maxCharacterLength)
				newText = newText.Substring(0, maxCharacterLength);
			if (newText == text)
				return;
			text = newText;
			if (inputLabel != null)
				inputLabel.text = isPasswordField ? new string('*', text.Length) : text;
			if (OnTextChange != null)
				OnTextChange(this);
		}
	}
}
