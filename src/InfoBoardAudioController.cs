/*
 * A button on another player's info board that toggles whether the local player sends voice to
 * that board's owner. It is hidden on the local player's own board.
 */
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Windows.Speech;

public class InfoBoardAudioController : MonoBehaviourPun
{
    public TextMeshProUGUI text;

    private int ownerPlayerID = 0;
    private int localPlayerID = 0;
    private bool isOn = false;

    void Awake()
    {
        ownerPlayerID = photonView.Owner.ActorNumber;
        localPlayerID = PhotonNetwork.LocalPlayer.ActorNumber;
    }

    void Start()
    {
        if (ownerPlayerID==localPlayerID)
        {
            this.gameObject.SetActive(false);
        }

    }

    public void OnClick()
    {
        if (Mathf.Max(localPlayerID, ownerPlayerID) >= Parameter.voiceConnection.GetLength(0)) return;

        // A buffered RPC makes every client, including later joiners, flip the same
        // voiceConnection entry. The ON/OFF label only follows local clicks.
        photonView.RPC("UpdateVoiceConnectionStatus", RpcTarget.AllBuffered, localPlayerID, ownerPlayerID);
        isOn = !isOn;

        if(isOn)
        {
            text.text = "ON";
        }
        else
        {
            text.text = "OFF";
        }
    }

    [PunRPC]
    void UpdateVoiceConnectionStatus(int from,int to)
    {
        Parameter.voiceConnection[from,to] = !Parameter.voiceConnection[from,to];
    }

}
