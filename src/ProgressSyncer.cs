/*
 * Keeps game progress in step between the device and the online account. Login, level changes and
 * purchases all call Sync, which only runs when the player is authenticated, the network is
 * reachable and no sync is already running. Sync fetches the remote record, then either overwrites
 * the local data, overwrites the remote data, or broadcasts "DesyncProgress" so the player can
 * choose. The synchronizing flag stays set from the fetch until FinishSync. The last synced
 * account id is stored in PlayerPrefs, with -1 meaning none.
 */
using UnityEngine;

public class ProgressSyncer : MonoBehaviour {
    /// <summary>
    /// PlayerPrefs key that keeps the last synced account id across launches.
    /// </summary>
    private const string userIdKey = "UserId";
    private static ProgressSyncer _instance;
    public string getProgressDataUrl;
    public string setProgressDataUrl;
    /// <summary>
    /// Set for the whole sync. It blocks overlapping Sync calls, and the OverrideLocal and
    /// OverrideRemote paths act only while it is set.
    /// </summary>
    private bool synchronizing;
    [HideInInspector]
    public ProgressData currentProgressData;
    [HideInInspector]
    public int currentUserId = -1;
    [HideInInspector]
    public ProgressDataResponse progressResponse;

    public static ProgressSyncer Instance {
        get { return _instance; }
    }

    /// <summary>
    /// Progress data comes back through OnProgressDataGetSuccess. Both a failed fetch and a failed
    /// upload go to FinishSync, which clears the flag.
    /// </summary>
    void Sync() {
        if (!synchronizing && FacebookController.IsAuthenticated && DeviceUtils.IsNetworkReachable)
        {
            synchronizing = true;
            Request request = NetworkController.Instance.CreateRequest();
            request.UseToken();
            NetworkController.Instance.GenericSend<ProgressDataResponse>(request, getProgressDataUrl, OnProgressDataGetSuccess, FinishSync);
        }
    }

    void OnProgressDataGetSuccess(ProgressDataResponse response) {
        // The local progress is read fresh on each response, so the comparison and any upload use
        // the current device state.
        currentProgressData = new ProgressData();
        currentProgressData.GetData();
        progressResponse = response;
        // If the account has no progress yet, the local data is uploaded at once.
        if (progressResponse.progressData == null) {
            OverrideRemote();
            return;
        }
        // -1 means this device has never synced with any account; one linked to another account
        // is treated the same. The local data is replaced only when its own condition allows it;
        // otherwise the player chooses.
        if (currentUserId != progressResponse.userId) {
            if (currentProgressData.OverrideLocalCondition()) {
                OverrideLocal();
            } else {
                Desync();
            }
        } else {
            if (currentProgressData.OverrideRemoteCondition(progressResponse.progressData)) {
                OverrideRemote();
            } else {
                Desync();
            }
        }
    }

    /// <summary>
    /// Leaves synchronizing set, so the later "DesyncCloud" or "DesyncLocal" answer can still run
    /// OverrideLocal or OverrideRemote for this same fetch.
    /// </summary>
    private void Desync() {
        Messenger.Broadcast("DesyncProgress");
    }

    private void OverrideLocal() {
        if(synchronizing)
        {
            // Uses the remote copy kept in progressResponse, which FinishSync clears. It must
            // therefore run before FinishSync, and does so only while the sync flag is still set.
            currentProgressData = progressResponse.progressData;
            SetProgressId(progressResponse.userId);
            OverrideLocalFinished();
        }
    }

    private void OverrideRemote() {
        if (synchronizing) {
            Request request = NetworkController.Instance.CreateRequest();
            request.UseToken();
            // The timestamp is refreshed before serialising, so the uploaded record carries the
            // time of this upload.
            currentProgressData.UpdateTime();
            request.AddField("d",currentProgressData.ToJsonString());
            NetworkController.Instance.GenericSend<ProgressDataResponse>(request, setProgressDataUrl, OnOverrideRemoteSuccess, FinishSync);
        }
    }

    /// <summary>
    /// The server's reply supplies the account id that is now linked to this device.
    /// </summary>
    private void OnOverrideRemoteSuccess(ProgressDataResponse response) {
        SetProgressId(response.userId);
        FinishSync();
    }

    private void OverrideLocalFinished() {
        if (synchronizing) {
            // Writes the adopted remote progress into local storage.
            currentProgressData.SetData();
        }
        FinishSync();
    }

    void FinishSync() {
        synchronizing = false;
        progressResponse = null;
    }

    /// <summary>
    /// Going back to -1 means the next login is treated as a first sync.
    /// </summary>
    private void OnFacebookLogout() {
        SetProgressId(-1);
    }

    private void SetProgressId(int id) {
        currentUserId = id;
        PlayerPrefs.SetInt(userIdKey, id);
        PlayerPrefs.Save();
    }

    void OnFacebookAuthentication(bool authenticated) {
        if (authenticated) {
            Sync();
        }
        else
        {
            OnFacebookLogout();
        }
    }

    void OnProductPurchased(Product p) {
        Sync();
    }

    void Awake() {
        if (_instance) {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            // Restores the linked account id saved by an earlier session. The default is -1 when
            // none is stored.
            currentUserId = PlayerPrefs.GetInt(userIdKey, -1);
        }
    }

    void OnEnable() {
		Messenger.AddListener<bool>("OnAuthentication", OnFacebookAuthentication);
		Messenger.AddListener("LevelStateUpdated", Sync);
		Messenger.AddListener("DesyncCloud", OverrideLocal);
		Messenger.AddListener("DesyncLocal", OverrideRemote);
        ShopManager.OnProductPurchased += OnProductPurchased;
    }

    void OnDisable() {
        Messenger.RemoveListener<bool>("OnAuthentication", OnFacebookAuthentication);
        Messenger.RemoveListener("LevelStateUpdated", Sync);
        Messenger.RemoveListener("DesyncCloud", OverrideLocal);
        Messenger.RemoveListener("DesyncLocal", OverrideRemote);
        ShopManager.OnProductPurchased -= OnProductPurchased;
    }
}
