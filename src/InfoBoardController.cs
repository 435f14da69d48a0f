/*
 * Each info board names itself after its owner's actor number, moves under the scene's InfoArea,
 * and spreads all boards there evenly across its width. A player joining or leaving sends a
 * buffered RPC that reruns this layout on every client. On the master client, the layout also sets
 * or clears the sentences in master entries 0 and 9 depending on the board count. UpdateInfo
 * copies the public r, theta, x, y, color and text fields, which PlayerNodeController fills, into
 * the UI.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfoBoardController : MonoBehaviourPunCallbacks
{
    public TextMeshProUGUI label;
    private int playerID = 0;

    private Transform infoArea;
    private RectTransform infoAreaRect;

    public float r = 0f;
    public float theta = 0f;
    public float x = 0f;
    public float y = 0f;
    public Color color;
    public string text;

    public TextMeshProUGUI rText;
    public TextMeshProUGUI thetaText;
    public TextMeshProUGUI xText;
    public TextMeshProUGUI yText;
    public Image image;
    public TextMeshProUGUI textText;

    void Start()
    {
        playerID = photonView.OwnerActorNr;
        this.name = "InfoBoard_"+playerID.ToString();
        image.color = Color.white;

        if (label != null)
        {
            label.text = photonView.OwnerActorNr.ToString();
        }

        // InfoArea を取得
        GameObject infoAreaObj = GameObject.Find("InfoArea");
        if (infoAreaObj == null)
        {
            Debug.LogError("InfoArea が見つかりません");
            // Without InfoArea the board stays unparented, and later layout calls return early
            // because infoArea stays null.
            return;
        }

        // InfoArea 参照を保存
        infoArea = infoAreaObj.transform;
        infoAreaRect = infoAreaObj.GetComponent<RectTransform>();

        // InfoArea に親を設定
        this.transform.SetParent(infoArea, false);

        // 全体の位置を再配置（自分の出現もここで調整される）
        RepositionAllChildren();
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        photonView.RPC("RequestReposition", RpcTarget.AllBuffered);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        photonView.RPC("RequestReposition", RpcTarget.AllBuffered);
    }

    [PunRPC]
    private void RequestReposition()
    {
        RepositionAllChildren();
    }

    private void RepositionAllChildren()
    {
        if (infoArea == null) return;

        int childCount = infoArea.childCount;
        float areaWidth = infoAreaRect.rect.width;
        // Dividing by childCount+1 leaves a gap at both ends. For example, 3 boards in a 400-wide
        // area get spacing 100 and x positions of -100, 0 and 100.
        float spacing = areaWidth / (childCount+1);

        for (int i = 0; i < childCount; i++)
        {
            Transform child = infoArea.GetChild(i);
            Vector3 localPos = child.localPosition;

            localPos.x = spacing * (i+1) - (areaWidth / 2f);
            child.localPosition = localPos;
        }

        if (PhotonNetwork.IsMasterClient)
        {
            // With more than two boards, the fixed sentences in entries 0 and 9 are blanked;
            // otherwise they are restored.
            if (childCount > 2)
            {
                Parameter.masterSentence[0] = "";
                Parameter.masterSentence[9] = "";
            }
            else
            {
                Parameter.masterSentence[0] = "日本の首都は東京です";
                Parameter.masterSentence[9] = "太陽に向かって走る少年";
            }
        }
    }

    public void UpdateInfo()
    {
        rText.text = r.ToString("F2");
        thetaText.text = theta.ToString("F2");
        xText.text = x.ToString("F2");
        yText.text = y.ToString("F2");
        image.color = color;
        textText.text = text;
    }
}
