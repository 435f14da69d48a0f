/*
 * On the owning client only, runs continuous Windows dictation, appending each recognised phrase
 * plus a full stop to a pending sentence. The recogniser is restarted whenever it stops. Every
 * Parameter.recordInterval seconds, CommitSentence pushes the pending text into the shared word
 * history, joins the history into one string, and stores it in masterSentence under the owner's
 * ID. It does this directly on the master client or through an RPC to it. OnDestroy cancels the
 * timer, then stops and releases the recogniser.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.Windows.Speech;

public class SpeechRecorder : MonoBehaviourPun
{
    private DictationRecognizer dictationRecognizer;
    private string sentence = "";
    private int playerID = 0;

    void Start()
    {
        playerID = photonView.OwnerActorNr;
        Debug.Log($"📌 Start(): playerID = {playerID}, IsMine = {photonView.IsMine}");

        if (!photonView.IsMine)
        {
            Debug.Log("⚠ このSpeechRecorderは自分のものではないため、録音処理を実行しません");
            // Remote copies return before the timer is set, so they never commit or send
            // sentences.
            return;
        }

        try
        {
            dictationRecognizer = new DictationRecognizer();
            Debug.Log("✅ DictationRecognizer インスタンス作成成功");

            dictationRecognizer.DictationResult += OnDictationResult;
            dictationRecognizer.DictationError += OnDictationError;
            dictationRecognizer.DictationComplete += OnDictationComplete;

            dictationRecognizer.Start();
            Debug.Log($"🎙 音声認識開始要求 → Status: {dictationRecognizer.Status}");
        }
        catch (System.Exception ex)
        {
            Debug.LogError("❌ DictationRecognizer 初期化失敗: " + ex.Message);
        }

        // The timer starts even if the recogniser failed. In that case each tick finds an empty
        // sentence and does nothing.
        InvokeRepeating(nameof(CommitSentence), Parameter.recordInterval, Parameter.recordInterval);
        Debug.Log($"🔁 文確定タイマー開始: Interval = {Parameter.recordInterval}秒");
    }

    void OnDictationResult(string text, ConfidenceLevel confidence)
    {
        Debug.Log($"🗣 OnDictationResult: {text}（信頼度: {confidence}）");
        sentence += text + "。";
    }

    void OnDictationError(string error, int hresult)
    {
        Debug.LogError($"❌ OnDictationError: {error}（HRESULT: {hresult}）");
    }

    void OnDictationComplete(DictationCompletionCause cause)
    {
        Debug.Log($"🔚 OnDictationComplete: 理由 = {cause}");

        // Restarting only from Stopped keeps Start from being called while the recogniser is still
        // running or starting.
        if (dictationRecognizer.Status == SpeechSystemStatus.Stopped)
        {
            try
            {
                dictationRecognizer.Start();
                Debug.Log("🔄 完了後の音声認識再開 → Status: " + dictationRecognizer.Status);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("❌ 再開失敗: " + ex.Message);
            }
        }
    }

    void CommitSentence()
    {
        if (string.IsNullOrEmpty(sentence))
        {
            Debug.Log("🕓 CommitSentence: 現在の文は空のため処理なし");
            return;
        }

        Debug.Log("📝 CommitSentence: 認識された文 = " + sentence);

        // 言葉履歴更新
        for (int i = 0; i < Parameter.word.Length - 1; i++)
        {
            Parameter.word[i] = Parameter.word[i + 1];
        }
        Parameter.word[Parameter.word.Length - 1] = sentence;

        string sendSentence = "";
        for (int i = 0; i < Parameter.word.Length; i++)
        {
            // Each history entry gets a full stop after it, empty entries included.
            sendSentence += Parameter.word[i] + "。";
        }

        if (PhotonNetwork.IsMasterClient && playerID < Parameter.masterSentence.Length)
        {
            Parameter.masterSentence[playerID] = sendSentence;
            Debug.Log($"👑 MasterClientとしてmasterSentenceを更新: ID={playerID} → {sendSentence}");
        }
        else
        {
            Debug.Log($"📡 MasterClientへRPC送信: ID={playerID} → {sendSentence}");
            photonView.RPC(nameof(AssignSentence), RpcTarget.MasterClient, playerID, sendSentence);
        }

        // Clearing after sending starts the next interval with fresh text.
        sentence = "";
    }

    [PunRPC]
    void AssignSentence(int senderID, string receivedSentence)
    {
        // The receiver rechecks that it is the master and that the ID fits, so other RPCs are
        // dropped.
        if (!PhotonNetwork.IsMasterClient || senderID >= Parameter.masterSentence.Length) return;

        Parameter.masterSentence[senderID] = receivedSentence;
        Debug.Log($"📥 RPC受信: senderID = {senderID}, sentence = {receivedSentence}");
    }

    void OnDestroy()
    {
        CancelInvoke();
        Debug.Log("🧹 OnDestroy: 録音とタイマーを停止");

        if (dictationRecognizer != null)
        {
            dictationRecognizer.Stop();
            dictationRecognizer.Dispose();
            Debug.Log("🛑 DictationRecognizer 停止・破棄完了");
        }
    }
}
