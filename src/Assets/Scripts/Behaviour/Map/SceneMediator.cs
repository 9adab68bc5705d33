/*
 * Persists across scene loads to carry the map player's state between scenes and into a JSON save
 * file. NotePlayerData snapshots player and camera into info, SaveGame writes it, and LoadSave
 * applies it back, reading the file first when nothing has been noted. enterPlace loads a
 * destination's scene on top of the map and hides the map's root objects, and exitPlace unloads it
 * and shows them again. Both rely on onSceneChange having captured those roots when the map became
 * the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class SceneMediator : MonoBehaviour
{
    [SerializeField] private string mapSceneName = "Map";
    [SerializeField] private MapPlayer player;

    private GameObject[] MapRootObjects;
    [SerializeField] private PlayerInfo info;
    /// <summary>
    /// Joined directly to the file name, so it must end with a separator.
    /// </summary>
    [SerializeField] private string path = "D:/Unity Game Development/GTest1-BMB/Assets/Scripts/Tests/";

    private struct MapInfo 
    {
        public Destination[] portList;
        public Inventory[] portInventoryList;
    }
    [System.Serializable]
    private struct PlayerInfo
    {
        public Vector3 playerLocation;
        public Vector3 cameraLocation;

        public Quaternion playerRotation;
        public Quaternion cameraRotation;

        public bool playerOnLand;
        public bool freeCamMode;

        public float cameraZoom;

        public Destination selectedDestination;

        public Ship playerVessel;
    }

    void Awake()
    {
        // A later SceneMediator finds an earlier one and destroys its own object.
        if (FindObjectsOfType<SceneMediator>().Length > 1) Destroy(gameObject);
        DontDestroyOnLoad(gameObject);
    }

    public void NotePlayerData(MapPlayer player)
    {
        Camera mainCamera = Camera.main;
        // Camera position and rotation come from the MapCameraController's pan target, not the
        // camera itself, and zoom is stored as the field of view.
        Transform cameraAxis = mainCamera.GetComponent<MapCameraController>().panTarget.transform;
        info.playerLocation = player.transform.position;
        info.playerRotation = player.transform.rotation;
        info.playerOnLand = player.onLand;
        info.selectedDestination = player.selectedDestination;
        info.playerVessel = player.vessel;

        info.cameraLocation = cameraAxis.position;
        info.cameraRotation = cameraAxis.rotation;
        info.cameraZoom = mainCamera.fieldOfView;
        info.freeCamMode = mainCamera.GetComponent<MapCameraController>().freeCamMode;
    }

    public void SaveGame() 
    {
        string playerData = JsonUtility.ToJson(info);
        File.WriteAllText(path + "savedFile.json", playerData);
    }

    public void LoadSave()
    {
        // A zero player location means nothing was noted this session, so the saved file is read
        // instead.
        if (info.playerLocation == Vector3.zero) 
        {
            string playerData = File.ReadAllText(path + "savedFile.json");
            info = JsonUtility.FromJson<PlayerInfo>(playerData);
        }
        Camera mainCamera = Camera.main;
        Transform cameraAxis = mainCamera.GetComponent<MapCameraController>().panTarget.transform;
        
        // The agent is off while the transform is moved directly, then turned back on and its path
        // cleared.
        player.ToggleNavMeshAgent();
        player.transform.position = info.playerLocation;
        player.transform.rotation = info.playerRotation;
        player.onLand = info.playerOnLand;
        player.setMask();
        if (info.playerVessel)
        {
            print("loading vessel");
            player.vessel = info.playerVessel;
            if (!player.vessel) 
            {
                var vesselObject = Instantiate(info.playerVessel.gameObject);
                player.vessel = vesselObject.GetComponent<Ship>();
                print("urod");
            }
            player.vessel.transform.SetPositionAndRotation(player.transform.position, player.transform.rotation);
            player.vessel.gameObject.SetActive(true);
        }
        player.selectedDestination = null;
        player.ToggleNavMeshAgent();
        player.ClearPath();

        cameraAxis.position = info.cameraLocation;
        cameraAxis.rotation = info.cameraRotation;

        mainCamera.fieldOfView = info.cameraZoom;
        mainCamera.GetComponent<MapCameraController>().freeCamMode = info.freeCamMode;
        
    }

    void onSceneChange(Scene current, Scene next) 
    {
        if (next.name != mapSceneName) return;
        MapRootObjects = SceneManager.GetSceneByName(mapSceneName).GetRootGameObjects();
        player = FindObjectOfType<MapPlayer>();
    }

    public void enterPlace()
    {
        
        // Roots that are already inactive are forgotten here, so exitPlace shows again only those
        // this method hides.
        for (int i = 0; i < MapRootObjects.Length; i ++) 
        {
            if (!MapRootObjects[i].activeSelf) 
            {
                MapRootObjects[i] = null;
            }
        }

        SceneToLoad = player.selectedDestination.getScene();
        SceneManager.LoadScene(SceneToLoad, LoadSceneMode.Additive);
        
        for (int i = 0; i < MapRootObjects.Length; i ++) 
        {
            if (MapRootObjects[i] == null) continue;
            MapRootObjects[i].SetActive(false);
        }
    }
    string SceneToLoad;
    public void exitPlace()
    {
        // Runs when the unload finishes and shows the map roots that enterPlace hid.
        void loadMap(AsyncOperation ao)
        {
            for (int i = 0; i < MapRootObjects.Length; i ++) 
            {
                if (MapRootObjects[i] == null) continue;
                MapRootObjects[i].SetActive(true);
            }
            ao.completed -= loadMap;
        }

        // Without captured roots, as when the map never became the active scene while this object
        // lived, the map scene is loaded fresh instead.
        if (MapRootObjects == null)
        {
            SceneManager.LoadScene(mapSceneName);
            return;
        }

        AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync(SceneToLoad);

        unloadOperation.completed += loadMap;

    }

    void OnEnable()
    {
        SceneManager.activeSceneChanged += onSceneChange;
    }

    void OnDisable()
    {
        SceneManager.activeSceneChanged -= onSceneChange;

    }
}
