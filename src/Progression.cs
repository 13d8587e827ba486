/*
 * Holds the four ability unlocks as a singleton that survives scene loads. It loads them from
 * SaveSystem.data in Start, and writes each new unlock back and saves it. CameraFollowPlayer reads
 * these flags every frame to widen its view.
 */
using UnityEngine;


public class Progression : MonoBehaviour
{
	public bool wallJumpUnlocked = false;
	public bool bounceUnlocked = false;
	public bool glideUnlocked = false;
	public bool glideUpDownUnlocked = false;

	public static Progression Instance { get; private set; }

	void Awake()
	{
		// The first instance becomes the singleton, and later copies are destroyed.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		DontDestroyOnLoad(gameObject);
		LoadData();
	}

	void LoadData()
	{
		// If data is still null here, for example because SaveSystem's Start has not run yet, the
		// flags keep their current values.
		if (SaveSystem.data != null)
		{
			wallJumpUnlocked = SaveSystem.data.unlockedWallJump;
			bounceUnlocked = SaveSystem.data.unlockedBounce;
			glideUnlocked = SaveSystem.data.unlockedGlide;
			glideUpDownUnlocked = SaveSystem.data.unlockedUpDown;
		}
	}

	public void UnlockWallJump()
	{
		// Requires SaveSystem.data to be non-null; each unlock rewrites the whole save file.
		wallJumpUnlocked = true;
		SaveSystem.data.unlockedWallJump = true;
		SaveSystem.DoSave();
    }

	public void UnlockBounce()
	{
		bounceUnlocked = true;
		SaveSystem.data.unlockedBounce = true;
		SaveSystem.DoSave();
	}

	public void UnlockGlide()
	{
		glideUnlocked = true;
		SaveSystem.data.unlockedGlide = true;
		SaveSystem.DoSave();
	}

	public void UnlockGlideUpdown()
	{
		glideUpDownUnlocked = true;
		SaveSystem.data.unlockedUpDown = true;
		SaveSystem.DoSave();
	}
}
