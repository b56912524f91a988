/*
 * Builds the scrolling background from one Background asset. It creates a RepeatingGroupController
 * or RandomGroupController per layer through PrefabManager and parents each under this object. The
 * lists are created in Start, so Init and StartPowerupStars must come after it, and the owner must
 * call MyUpdate each frame to advance every controller. A powerup adds four star groups that fade
 * in with the camera over about one second; stopping fades them out and destroys them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour
{
	public static BackgroundManager Instance;
	public Background[] AllBackgrounds;
	public BackgroundRandom PowerupStars;

	/// <summary>
	/// Static, so the chosen background outlives this component and Init(false) can reuse it.
	/// </summary>
	private static Background currentBackground;
	private List<RepeatingGroupController> groupControllers;
	private List<RandomGroupController> randomGroupControllers;
	private List<RandomGroupController> starsGroupControllers;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		groupControllers = new List<RepeatingGroupController>();
		randomGroupControllers = new List<RandomGroupController>();
		starsGroupControllers = new List<RandomGroupController>();
	}

	public void Init(bool newBg)
	{
		// Picks a new background when asked or when none has been chosen yet. Range with int
		// bounds excludes the upper one, so every index drawn is valid.
		if(newBg || currentBackground == null)
			currentBackground = AllBackgrounds[UnityEngine.Random.Range(0, AllBackgrounds.Length)];

		BackgroundCameraController.Instance.SetBackgroundColors(currentBackground.BackgroundColors);

		foreach(BackgroundRepeating background in currentBackground.RepeatingObjects)
		{
			setupRepeatingObject(background);
		}

		foreach(BackgroundRandom background in currentBackground.RandomObjects)
		{
			setupRandomObject(background);
		}
	}

	public void MyUpdate(float deltaTime)
	{
		foreach(RepeatingGroupController controller in groupControllers)
		{
			controller.MyUpdate(deltaTime);
		}
		foreach(RandomGroupController controller in randomGroupControllers)
		{
			controller.MyUpdate(deltaTime);
		}
		foreach(RandomGroupController controller in starsGroupControllers)
		{
			controller.MyUpdate(deltaTime);
		}
	}

	public BackgroundType GetCurrentBackground()
	{
		return currentBackground.BGType;
	}

	public void StartPowerupStars()
	{
		for(int i = 0; i < 4; i++)
		{
			RandomGroupController controller = PrefabManager.Instance.GetRandomGroupController();
			controller.transform.SetParent(this.gameObject.transform);
			controller.Init(PowerupStars);

			starsGroupControllers.Add(controller);
		}

		StartCoroutine(initPowerupStars());
	}

	private IEnumerator initPowerupStars()
	{
		CameraController.Instance.SetFadeInPercentage(0);
		CameraController.Instance.SetFadeInBackground(true);
		setStarAlpha(0);

		float timer = 0.0f;

		// The camera fade runs at double speed: at timer 0.5 the fade is 1.0 while the stars are
		// at alpha 0.5. The call after the loop pins the fade to exactly 1.
		while(timer <= 1.0f)
		{
			yield return null;

			timer += Time.deltaTime;
			CameraController.Instance.SetFadeInPercentage(timer * 2);
			setStarAlpha(timer);
		}

		CameraController.Instance.SetFadeInPercentage(1);
	}

	private void setStarAlpha(float alpha)
	{
		foreach(RandomGroupController controller in starsGroupControllers)
		{
			foreach(Transform child in controller.transform)
			{
				// Replaces the whole color with white at the given alpha, so any existing tint on
				// the star sprites is overwritten.
				child.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			}
		}
	}

	public void StopPowerupStars()
	{
		StartCoroutine(endPowerupStars());
	}

	private IEnumerator endPowerupStars()
	{
		CameraController.Instance.SetFadeInPercentage(1);

		float timer = 0.0f;

		while(timer <= 1.0f)
		{
			yield return null;

			timer += Time.deltaTime;
			CameraController.Instance.SetFadeInPercentage(1 - timer * 2);
			setStarAlpha(1 - timer);
		}

		yield return null;

		// Iterates backward so that removing from the list does not skip entries.
		for(int i = starsGroupControllers.Count - 1; i >= 0; i--)
		{
			RandomGroupController controller = starsGroupControllers[i];

			controller.RemoveAll();
			starsGroupControllers.Remove(controller);
			Destroy(controller.gameObject);
		}
	}

	private void setupRepeatingObject(BackgroundRepeating background)
	{
		RepeatingGroupController controller = PrefabManager.Instance.GetRepeatingGroupController();
		controller.transform.SetParent(this.gameObject.transform);
		controller.Init(background);
		groupControllers.Add(controller);
	}

	private void setupRandomObject(BackgroundRandom background)
	{
		RandomGroupController controller = PrefabManager.Instance.GetRandomGroupController();
		controller.transform.SetParent(this.gameObject.transform);
		controller.Init(background);
		randomGroupControllers.Add(controller);
	}
}
