/*
 * Loading screen that shows localized tips, loads StaticData.CurrentScene asynchronously and fills
 * a bar from the load progress. The loaded scene must call SceneLoaded to hide it, which
 * GameController's Start does.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class LoadLevel : MonoBehaviour 
{
	public Image loadingBar;
	public RectTransform LoadingBarTransform;
	public float AnchoredPositionDown;
	public float AnchoredPositionUp;
	public GameObject TutorInfo;

	public Text[] TutorInfoTexts;
	public string[] TutorInfoTextsString;

	public GameObject OfflineWarning;

	AsyncOperation loading;

	float _lastTime;


	public void LoadScene() 
	{
		for (int i = 0; i < TutorInfoTexts.Length; i++)
		{
			// TutorInfoTextsString is indexed in parallel and must be at least as long as
			// TutorInfoTexts.
			TutorInfoTexts[i].text = Localizator.s(TutorInfoTextsString[i]);
		}

		gameObject.SetActive(true);
		StaticController.ReturnCamera();

		_lastTime = Time.realtimeSinceStartup;

		StartCoroutine (LoadCoroutine());
	}



	IEnumerator LoadCoroutine()
	{
		loading = SceneManager.LoadSceneAsync (StaticData.CurrentScene);
		yield return ProgressCoroutine ();
	}

	IEnumerator ProgressCoroutine()
	{
		while (!loading.isDone) 
		{
			// Unity's async progress holds at 0.9 until activation, so dividing by 0.9 turns 0.9
			// into a full bar.
			if (loading.progress >= 0.9f)
			{
				loadingBar.fillAmount = loading.progress/0.9f;
			}
			else
			{
				loadingBar.fillAmount = loading.progress;
			}

			yield return null;
		}

		yield return loading;
	}

	IEnumerator UnloadCoroutine()
	{
		while (!loading.isDone) 
		{
			if (loading.progress >= 0.9f)
			{
				// Maps the same progress into the first tenth of the bar, then loads the next
				// scene.
				loadingBar.fillAmount = 0.1f * (loading.progress/0.9f);
			}
			else
			{
				loadingBar.fillAmount = 0.1f * loading.progress;
			}

			yield return null;
		}

		yield return LoadCoroutine ();
	}

	void OnLevelLoaded() 
	{
	}

	void RotateCircle() 
	{
		_lastTime = Time.realtimeSinceStartup;
	}

	public void SceneLoaded() 
	{
		OnLevelLoaded();
		gameObject.SetActive(false);
	}
}
