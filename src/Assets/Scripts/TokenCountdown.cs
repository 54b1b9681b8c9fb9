using System;
using System.Collections;
using PirateKings.Framework.Helpers;

public class TokenCountdown : JellySingleton<TokenCountdown, TokenCountdown>
{
	public GUIFader Fader;
	public exSpriteFont Text;

	public float RemainingSeconds
	{
		get { return (float)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds; }
	}

	public override void Init()
	{
	}

	public IEnumerator Show()
	{
		UpdateText();
		yield return Fader.FadeIn();
	}

	public void Hide()
	{
		Fader.FadeOut();
	}

	private void Update()
	{
		if (Fader.IsVisible)
		{
			UpdateText();
		}
	}

	private void UpdateText()
	{
		Text.text = TimersTimeDefaultFormatHelper.GetFormatedTime((int)RemainingSeconds);
		Text.Commit();
	}
}
