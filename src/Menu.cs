using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every menu. Activate shows this menu and hides the one being left; Update turns a
/// selected button into OnPress with the button's name. Without buttons set, the menu takes the
/// SimpleButtons below it that no other menu below it owns.
/// </summary>
public class Menu : MonoBehaviour
{
	public SimpleButton[] buttons;

	[System.NonSerialized]
	public bool activated;

	private bool buttonsFound;

	public virtual void Activate(Menu deactivate = null)
	{
		gameObject.SetActive(true);
		activated = true;

		if (deactivate != null && deactivate != this)
		{
			deactivate.Deactivate();
		}
	}

	public virtual void Deactivate()
	{
		activated = false;
		gameObject.SetActive(false);
	}

	public virtual void OnPress(string button)
	{
	}

	public virtual void Update()
	{
		if (!buttonsFound && (buttons == null || buttons.Length == 0))
		{
			List<SimpleButton> found = new List<SimpleButton>();
			FindButtons(transform, found);
			buttons = found.ToArray();
		}
		buttonsFound = true;

		// SimpleButton leaves selected set after the release, so it is cleared here, once per press.
		foreach (SimpleButton button in buttons)
		{
			if (button != null && button.selected)
			{
				button.selected = false;
				OnPress(button.name);
			}
		}
	}

	private void FindButtons(Transform parent, List<SimpleButton> found)
	{
		SimpleButton own = parent.GetComponent<SimpleButton>();
		if (own != null)
		{
			found.Add(own);
		}
		foreach (Transform child in parent)
		{
			if (child.GetComponent<Menu>() != null)
			{
				continue;
			}
			FindButtons(child, found);
		}
	}
}
