/*
 * Places each player's node at a corner chosen by actor number. On demand, it animates the node
 * toward a position from the master position table, measured relative to entry 0 and scaled by
 * Parameter.positionScale. During the move it blends the node colour toward a hue from the XZ
 * angle and a saturation from the distance. It also pushes polar and Cartesian coordinates, the
 * colour and the player's sentence into the matching InfoBoardController, which it finds by name.
 * That info board must exist at Start, and EdgeController reads localPlayerID from here.
 */
using Photon.Pun;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Windows.Speech;

public class PlayerNodeController : MonoBehaviourPun
{
    private Vector3 lastPosition = Vector3.zero;   // 初期位置変数を追加

    public TextMeshPro textDisplay;

    private int playerID;
    public int localPlayerID;

    private InfoBoardController infoBoardController;

    private Vector3 moveStartPos;
    private Vector3 moveTargetPos;
    public float moveDuration = 1.0f; // 移動にかかる時間（秒）

    void Awake()
    {
        localPlayerID = PhotonNetwork.LocalPlayer.ActorNumber;
        playerID = photonView.OwnerActorNr;
    }

    void Start()
    {
        this.name = "PlayerNode_" + playerID.ToString();

        if (textDisplay != null)
        {
            textDisplay.text = playerID.ToString();
        }

        // 初期位置をSceneに出力
        // 2行オーバーフローを防ぐためにPhoton側ではなくClient側で初期位置設定する（PositionSmoothing）
        Vector3 startPosition = GetStartPosition((playerID-1) % 4);
        this.transform.position = startPosition;
        lastPosition = startPosition;


        GameObject infoBoardObject = GameObject.Find("InfoBoard_" + playerID.ToString());
        this.infoBoardController = infoBoardObject.GetComponent<InfoBoardController>();

        infoBoardController.UpdateInfo();

    }

    /// <summary>
    /// Parameter.cs のvector[]を参照して引数に基づいた座標に移動する
    /// </summary>
    public void ManualUpdatePosition()
    {
        // Entry 0 is the centre; only player IDs below the table length are moved.
        if (this.playerID >= Parameter.masterPosition.Length) return;

        Vector3 centerParam = Parameter.masterPosition[0];
        Vector3 param = Parameter.masterPosition[this.playerID];

        Vector3 delta = param - centerParam;
        // For example, centre (1,0,1), entry (3,0,1) and scale 5 give delta (2,0,0) and target
        // (10,0,0).
        Vector3 position = delta * Parameter.positionScale;

        // 次の座標まで移動（色も補間）
        StartCoroutine(AnimateTransition(position,Parameter.masterSentence[this.playerID]));


    }

    private IEnumerator AnimateTransition(Vector3 targetPosition, string newText)
    {
        Vector3 startPos = this.transform.position;
        float elapsed = 0f;

        Renderer rend = GetComponent<Renderer>();
        Color startColor = rend != null ? rend.material.color : Color.white;
        Color targetColor = ComputeColorFromPosition(targetPosition);

        while (elapsed < moveDuration)
        {
            elapsed += Time.deltaTime;
            // t reaches 1 once elapsed passes moveDuration. For example, with moveDuration 1 and
            // 0.016 s frames, t grows by about 0.016 per frame.
            float t = Mathf.Clamp01(elapsed / moveDuration);

            // Only the master client writes the position during the move. Every client blends the
            // colour and refreshes its board from the current transform.
            if (PhotonNetwork.IsMasterClient)
            {
                this.transform.position = Vector3.Lerp(startPos, targetPosition, t);
            }

            if (rend != null)
            {
                Color lerpedColor = Color.Lerp(startColor, targetColor, t);
                rend.material.color = lerpedColor;
                this.infoBoardController.color = lerpedColor;
            }

            this.infoBoardController.text = newText;

            Vector2 pos2D = new Vector2(this.transform.position.x, this.transform.position.z);
            float theta = Mathf.Atan2(pos2D.y, pos2D.x);
            if (theta < 0) theta += 2 * Mathf.PI;
            this.infoBoardController.theta = theta;
            this.infoBoardController.r = pos2D.magnitude;
            this.infoBoardController.x = this.transform.position.x;
            this.infoBoardController.y = this.transform.position.z;

            this.infoBoardController.UpdateInfo();

            yield return null;
        }

        // 最終状態に補正
        this.transform.position = targetPosition;
        if (rend != null) rend.material.color = targetColor;
        this.infoBoardController.text = newText;
        this.infoBoardController.color = targetColor;

        Vector2 finalPos2D = new Vector2(targetPosition.x, targetPosition.z);
        float finalTheta = Mathf.Atan2(finalPos2D.y, finalPos2D.x);
        if (finalTheta < 0) finalTheta += 2 * Mathf.PI;
        this.infoBoardController.theta = finalTheta;
        this.infoBoardController.r = finalPos2D.magnitude;
        this.infoBoardController.x = targetPosition.x;
        this.infoBoardController.y = targetPosition.z;

        this.infoBoardController.UpdateInfo();
    }


    Color ComputeColorFromPosition(Vector3 pos)
    {
        Vector2 xy = new Vector2(pos.x, pos.z);
        float angle = Mathf.Atan2(xy.y, xy.x);
        if (angle < 0) angle += 2 * Mathf.PI;
        float hue = angle / (2 * Mathf.PI) % 1f;
        // Saturation is clamped, so any point 10 or more units out gets full saturation. For
        // example, (10,0,0) gives hue 0 and saturation 1.
        float distance = Mathf.Clamp01(xy.magnitude / 10f);
        return Color.HSVToRGB(hue, distance, 1f);
    }

    Vector3 GetStartPosition(int index)
    {
        switch (index)
        {
            case 0:
                return new Vector3(10f, 0f, 10f);
            case 1:
                return new Vector3(-10f, 0f, 10f);
            case 2:
                return new Vector3(-10f, 0f, -10f);
            case 3:
                return new Vector3(10f, 0f, -10f);
            default:
                return Vector3.zero;
        }
    }
}
