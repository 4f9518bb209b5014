/*
 * Singleton error toast that hides itself on Awake. Show stamps the real time, reactivates the
 * object at full opacity, sets the text and plays a random "Error" clip. Update keeps it opaque
 * for 0.8 real seconds, then eases the image and text toward transparent white each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CBUI_ErrorMessage : CSingleton<CBUI_ErrorMessage>
{
	public SpriteRenderer Base;

	public Text Message;

	private float TimeCalled;

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	private void Awake()
	{
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!(Time.realtimeSinceStartup - TimeCalled <= 0.8f))
		{
			Base.color = Color.Lerp(Base.color, new Color(1f, 1f, 1f, 0f), 5f * Time.deltaTime);
			Message.color = Color.Lerp(Message.color, new Color(1f, 1f, 1f, 0f), 5f * Time.deltaTime);
		}
	}

	public void Show(string text)
	{
		TimeCalled = Time.realtimeSinceStartup;
		base.gameObject.SetActive(true);
		Base.color = Color.white;
		Message.color = Color.white;
		Message.text = text;
		CGlobalManager.Instance.AudioManager.PlaySFX(CGlobalManager.Instance.AudioManager.DefaultSound.GetRandomClipById("Error"));
	}
}
