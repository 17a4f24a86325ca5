// Stand-in for the Android Native plug-in's popups: an open popup waits in `open` until the host answers it (the user's tap).
using System;
using System.Collections.Generic;

public abstract class AndroidPopup
{
	/// <summary>The popups on screen, oldest first.</summary>
	public static List<AndroidPopup> open = new List<AndroidPopup>();

	public string title;
	public string message;
	public string[] buttons;

	protected AndroidPopup(string title, string message, params string[] buttons)
	{
		this.title = title;
		this.message = message;
		this.buttons = buttons;
		open.Add(this);
	}

	/// <summary>The user taps a button: the popup closes and reports the answer.</summary>
	public void Answer(bool positive)
	{
		open.Remove(this);
		Complete(positive);
	}

	protected abstract void Complete(bool positive);
}

public enum AndroidDialogResult { POSITIVE, NEGATIVE }

public class AndroidDialog : AndroidPopup
{
	public event Action<AndroidDialogResult> OnComplete = delegate { };

	AndroidDialog(string title, string message, string yes, string no) : base(title, message, yes, no) { }

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		return new AndroidDialog(title, message, yes, no);
	}

	protected override void Complete(bool positive)
	{
		OnComplete(positive ? AndroidDialogResult.POSITIVE : AndroidDialogResult.NEGATIVE);
	}
}

public class AndroidMessage : AndroidPopup
{
	public event Action OnComplete = delegate { };

	AndroidMessage(string title, string message, string ok) : base(title, message, ok) { }

	public static AndroidMessage Create(string title, string message, string ok)
	{
		return new AndroidMessage(title, message, ok);
	}

	protected override void Complete(bool positive)
	{
		OnComplete();
	}
}
