/*
 * On the master client, repeatedly posts the shared sentence words as JSON to a server, reads back
 * 2D word coordinates and broadcasts both to every client through a Photon RPC. Start or a master
 * switch launches one looping coroutine, and each pass waits for SendWordsCoroutine to finish,
 * then pauses Parameter.sendInterval seconds. Receivers copy the data into the static Parameter
 * arrays and ask playerNodeController to reposition.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using System;
using Photon.Pun;
using Photon.Realtime;

[Serializable]
public class WordRequest
{
    public string[] words;
}

[Serializable]
public class WordPosition
{
    public string word;
    public float x;
    public float y;
}

[Serializable]
public class WordResponse
{
    public WordPosition[] positions;
}

public class WordSender : MonoBehaviourPunCallbacks
{
    public string serverUrl = "https://word-position-server.example/position";

    private Coroutine sendingCoroutine;

    public PlayerNodeController playerNodeController;

    void Start()
    {
        TryStartSending();
    }

    void TryStartSending()
    {
        Debug.Log("⚙️ TryStartSending(): IsMasterClient = " + PhotonNetwork.IsMasterClient);
        // sendingCoroutine is never cleared, so a component starts the loop at most once, even
        // across repeated master switches.
        if (PhotonNetwork.IsMasterClient && sendingCoroutine == null)
        {
            Debug.Log("📡 WordSender 起動（MasterClient）");
            sendingCoroutine = StartCoroutine(LoopSendWordsCoroutine());
        }
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        Debug.Log("🔁 MasterClientが切り替わりました → 新しいMaster: " + newMasterClient.NickName);
        TryStartSending();
    }

    IEnumerator LoopSendWordsCoroutine()
    {
        
        while (true)
        {
            Debug.Log("🔄 SendWordsCoroutine 開始");
            yield return StartCoroutine(SendWordsCoroutine(Parameter.masterSentence));

            Debug.Log($"⏳ 次の送信まで {Parameter.sendInterval} 秒待機");
            yield return new WaitForSeconds(Parameter.sendInterval);  // sendInterval秒ごと再送信
        }
    }

    IEnumerator SendWordsCoroutine(string[] wordsToSend)
    {
        if (wordsToSend == null || wordsToSend.Length == 0)
        {
            Debug.Log("⚠ 送信する語が空です。送信スキップ。");
            yield break;
        }

        Debug.Log($"🚀 サーバー送信開始：語数 {wordsToSend.Length}");
        Debug.Log("🔤 送信語句: " + string.Join(", ", wordsToSend));

        WordRequest request = new WordRequest { words = wordsToSend };

        // JsonUtility names the array after its field, producing {"words":[...]}.
        string json = JsonUtility.ToJson(request);
        using (UnityWebRequest www = new UnityWebRequest(serverUrl, "POST"))
        {
            byte[] jsonBytes = Encoding.UTF8.GetBytes(json);

            www.uploadHandler = new UploadHandlerRaw(jsonBytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // Json→.cs変換処理
                string responseText = www.downloadHandler.text;
                WordResponse response = JsonUtility.FromJson<WordResponse>(responseText);

                Debug.Log($"✅ 応答受信：座標語数 {response.positions.Length}");
                
                // サーバーから受け取った座標をmasterPositionに格納処理
                int count = Mathf.Min(response.positions.Length, Parameter.masterPosition.Length);
                for (int i = 0; i < count; i++)
                {
                    WordPosition pos = response.positions[i];
                    Parameter.masterPosition[i] = new Vector3(pos.x, 0, pos.y);
                    Debug.Log($"📍 {pos.word} → x: {pos.x:F2}, z: {pos.y:F2}");
                }

                // 値の同期処理
                string[] cleanedSentence = new string[Parameter.masterSentence.Length];
                // The RPC gets a copy with nulls replaced by empty strings, and masterSentence
                // itself is left unchanged.
                for (int i = 0; i < Parameter.masterSentence.Length; i++)
                {
                    cleanedSentence[i] = Parameter.masterSentence[i] ?? "";
                }
                // RpcTarget.All also runs SyncMasterParameter on this master client, so its own
                // node is repositioned the same way as everyone else's.
                photonView.RPC(nameof(SyncMasterParameter), RpcTarget.All, cleanedSentence, Parameter.masterPosition);

            }
            else
            {
                Debug.LogError("❌ サーバー送信失敗: " + www.error + "\n" + www.downloadHandler.text);
            }
        }
    }

    [PunRPC]
    private void SyncMasterParameter(string[] receivedSentence, Vector3[] receivedPosition)
    {
        // Sceneに展開する
        Array.Copy(receivedSentence, Parameter.masterSentence, Parameter.masterSentence.Length);
        Array.Copy(receivedPosition, Parameter.masterPosition, Parameter.masterPosition.Length);

        // This runs on every client, so playerNodeController must be assigned on each of them.
        playerNodeController.ManualUpdatePosition();

    }

}
