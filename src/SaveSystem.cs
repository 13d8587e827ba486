/*
 * Keeps one static SaveData in memory, loaded from a JSON file under
 * Application.streamingAssetsPath or created there. The whole file is rewritten whenever other
 * components change the data and call DoSave. The first instance survives scene loads, and later
 * copies are destroyed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class SaveSystem : MonoBehaviour
{
    private const string SAVE_FILE_NAME = "/SaveFile.json";

    public static SaveData data;

    public static SaveSystem instance { get; private set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public UnityEvent updateSaveData = new UnityEvent();

    private static string fileName => Application.streamingAssetsPath + SAVE_FILE_NAME;

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        SetupSave();
    }

    void SetupSave()
    {
        Debug.Log("File location: " + fileName);

        // Reads and parses an existing file; otherwise writes fresh defaults so the file exists
        // from then on.
        if (System.IO.File.Exists(fileName))
        {
            data = JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(fileName));
            return;
        }

        data = new SaveData();
        DoSave();
    }

    public void ClearData()
    {
        // Only replaces the in-memory data; nothing is written until the next DoSave.
        data = new SaveData();
    }

    /// <summary>
    /// The last task in the write chain, shared by every DoSave call.
    /// </summary>
    private static Task saving = Task.CompletedTask;

    /// <summary>
    /// This is async void, so callers never wait for the write. The JSON is built before the await,
    /// so later changes are left out of this write. Each write waits for the one before it.
    /// </summary>
    public static async void DoSave()
    {
        string saveData = JsonUtility.ToJson(data);
        System.IO.Directory.CreateDirectory(Application.streamingAssetsPath);
        string file = fileName;
        // ContinueWith chains onto the stored task, and Unwrap gives a task that completes only
        // when WriteAllTextAsync finishes; the next call chains onto that task.
        await (saving = saving.ContinueWith(previous => System.IO.File.WriteAllTextAsync(file, saveData)).Unwrap());
        Debug.Log("Data saved");
    }

    public void OnActivateCheckpoint(int checkPoint)
    {
        data.lastCheckPoint = checkPoint;
        // Each checkpoint ID is stored once, while lastCheckPoint is overwritten on every call.
        if (data != null && !data.activatedCheckpoints.Contains(checkPoint))
        {
            data.activatedCheckpoints.Add(checkPoint);
        }
        DoSave();
    }

    public static void GetCollectible(int id)
    {
        data.collectedCashews.Add(id);
        DoSave();
    }
}

/// <summary>
/// JsonUtility writes these public fields, and the lists start empty, so a new save has no
/// checkpoints or collectibles.
/// </summary>
[System.Serializable]
public class SaveData
{
    public int lastCheckPoint;
    public bool unlockedBounce;
    public bool unlockedGlide;
    public bool unlockedWallJump;
    public bool unlockedUpDown;

    public bool finishedIntroCutscene;
    public bool finishedTaunt;

    public List<int> activatedCheckpoints = new List<int>();
    public List<int> collectedCashews = new List<int>();

}
