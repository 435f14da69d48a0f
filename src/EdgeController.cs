/*
 * Draws a line from the local player's node to the node of the player whose number is this
 * object's sibling index. The line shows only while the shared voiceConnection matrix marks the
 * local player as sending to that player. Line width changes only when the matrix entry changes.
 * Each endpoint moves only when the parent node or the target node has moved.
 */
using Photon.Pun;
using UnityEngine;

public class EdgeController : MonoBehaviour
{
    private int senderID;
    private int recieverID;
    LineRenderer lr;
    public Material dotlineMaterial;
    public PlayerNodeController playerNodeController;
    bool prevVoiceConnection;
    GameObject targetPlayerNode;
    Vector3 prevLocalPlayerNodePos;
    Vector3 prevTargetPlayerNodePos;

    void Start()
    {
        senderID = playerNodeController.localPlayerID;
        // The receiver comes from this object's position among its siblings, so the order of edge
        // children under a node must match player numbers.
        recieverID = this.transform.GetSiblingIndex();

        lr = GetComponent<LineRenderer>();
        lr.material = dotlineMaterial;
        lr.useWorldSpace = true;
        lr.positionCount = 2;
    }

    void Update()
    {
        // Local players numbered past the matrix size get no edge.
        if (senderID >= Parameter.voiceConnection.GetLength(0)) return;

        // ノード間接続切り替え時の処理
        if (prevVoiceConnection != Parameter.voiceConnection[senderID,recieverID])
        {
            // The target is found by the name PlayerNodeController gives its nodes. The search
            // runs only when a connection change is seen and the target has not been found yet.
            if (!targetPlayerNode)
            {
                targetPlayerNode = GameObject.Find("PlayerNode_" + recieverID.ToString());
            }

            if (Parameter.voiceConnection[senderID, recieverID])
            {
                // エッジを表示する処理 EnableRenderer
                lr.startWidth = Parameter.edgeWidth;
                lr.endWidth = Parameter.edgeWidth;
            } else
            {
                // エッジを非表示する処理 DisableRenderer
                lr.startWidth = 0;
                lr.endWidth = 0;
            }

            prevVoiceConnection = Parameter.voiceConnection[senderID, recieverID];
        }

        // 位置変更の処理
        if (targetPlayerNode)
        {
            // Updating the endpoints only on movement avoids calling SetPosition every frame.
            if (prevTargetPlayerNodePos != targetPlayerNode.transform.position)
            {
                // ターゲットの位置が異なる場合
                lr.SetPosition(1, targetPlayerNode.transform.position);
                prevTargetPlayerNodePos = targetPlayerNode.transform.position;
            }

            if (prevLocalPlayerNodePos != transform.parent.position)
            {
                // 発言者の位置が異なる場合
                lr.SetPosition(0, transform.parent.position);
                prevLocalPlayerNodePos = transform.parent.position;
            }
        }
    }
}
