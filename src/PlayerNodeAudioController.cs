/*
 * Each frame, mutes or unmutes the playback of one player node's voice for the local listener. It
 * reads the voiceConnection entry from the node's owner to the local player.
 */
using Photon.Pun;
using Photon.Voice.Unity;
using UnityEngine;

public class PlayerNodeAudioController : MonoBehaviourPun
{
    private int ownerPlayerID = 0;
    private int localPlayerID = 0;
    AudioListener audioListener;

    public Speaker speaker;
    public Recorder recorder;
    public AudioSource audioSource;

    void Awake()
    {
        ownerPlayerID = photonView.Owner.ActorNumber;
        localPlayerID = PhotonNetwork.LocalPlayer.ActorNumber;
    }

    void Start()
    {
        // Main Camera を探して AudioListener を取得
        GameObject cameraObject = GameObject.Find("Main Camera");
        if (cameraObject)
        {
            audioListener = cameraObject.GetComponent<AudioListener>();
        }

        // 初期化
        audioListener.enabled = true;
        audioSource.enabled = true;
        // Volume starts at 0, so nothing is heard until Update finds the connection set.
        audioSource.volume = 0f;

        // Recorder：自分のオブジェクトだけ有効
        recorder.enabled = photonView.IsMine;

        // Speaker：自分以外のオブジェクトに付いてる必要あり（ただし参照として見ているならここでは触れない）
        speaker.enabled = !photonView.IsMine;

        // 空間音響は無効化（重要：3Dのままだと距離で音量が減る）
        audioSource.spatialBlend = 0f;
    }

    void Update()
    {
        // 音声接続状態に応じて音量調整
        if (Mathf.Max(ownerPlayerID, localPlayerID) < Parameter.voiceConnection.GetLength(0) && Parameter.voiceConnection[ownerPlayerID,localPlayerID])
        {
            audioSource.volume = 1f;
        }
        else
        {
            audioSource.volume = 0f;
        }
    }
}
