// 宿主 (Unity エンジン) の役: シーンとプレハブをコードで組み立て、画面に映るものを書き出す
using System;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// The engine and network are reset first, so calling Build again destroys every root object
    /// and forgets all players. The prefab builders are registered before any component is added,
    /// because AddComponent sends Awake at once to MonoBehaviours on active objects.
    /// </summary>
    public static void Build(string serverUrl)
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        PhotonNetwork.Prefabs["InfoBoard"] = BuildInfoBoard;
        PhotonNetwork.Prefabs["PlayerNode"] = () => BuildPlayerNode(serverUrl);

        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 10, -40);
        camera.AddComponent<AudioListener>();
        camera.AddComponent<CameraController>();
        // Adding a RectTransform replaces the object's default Transform, so InfoArea's transform
        // is this RectTransform with a width of 1200.
        new GameObject("InfoArea").AddComponent<RectTransform>().rect.width = 1200;
        new GameObject("Parameter").AddComponent<Parameter>();
        // Each of the three markers, HueMarker_1 to HueMarker_3, gets its own Material, so their
        // colors are kept apart.
        Vector3[] markers = { new Vector3(0, 5, 0), new Vector3(5, 0, 0), new Vector3(-6, -8, 0) };
        for (int i = 0; i < markers.Length; i++)
        {
            GameObject marker = new GameObject("HueMarker_" + (i + 1));
            marker.transform.position = markers[i];
            marker.AddComponent<Renderer>().material = new Material();
            marker.AddComponent<AngleHueColorizer>();
        }
        new GameObject("PlayerNodeGenerator").AddComponent<PlayerNodeGenerator>();
    }

    /// <summary>
    /// A root prefab starts inactive, so AddComponent wakes nothing on it. Awake runs only when
    /// InstantiateAs activates the prefab, after the PhotonView owners are set. A child is parented
    /// without keeping its world position and stays inactive along with its root.
    /// </summary>
    private static GameObject Prefab(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent, false);
        return go;
    }

    private static GameObject BuildInfoBoard()
    {
        GameObject board = Prefab("InfoBoard", null);
        board.AddComponent<PhotonView>();
        InfoBoardController controller = board.AddComponent<InfoBoardController>();
        // Each call adds another TextMeshProUGUI to the board itself, so the six texts are told
        // apart only by the controller fields they are assigned to. GetComponent<TextMeshProUGUI>
        // on the board returns the label.
        TextMeshProUGUI Text() => board.AddComponent<TextMeshProUGUI>();
        controller.label = Text();
        controller.rText = Text();
        controller.thetaText = Text();
        controller.xText = Text();
        controller.yText = Text();
        controller.textText = Text();
        controller.image = board.AddComponent<Image>();
        // The button must stay the board's first child, because Click and Show reach it through
        // GetChild(0). Its own PhotonView gets the board's owner, since SetOwner walks the
        // children.
        GameObject button = Prefab("Button", board.transform);
        button.AddComponent<PhotonView>();
        button.AddComponent<InfoBoardAudioController>().text = button.AddComponent<TextMeshProUGUI>();
        button.GetComponent<TextMeshProUGUI>().text = "OFF";
        return board;
    }

    /// <summary>
    /// The URL is captured each time a node is built, so every instantiated node's WordSender gets
    /// the serverUrl that was given to Build.
    /// </summary>
    private static GameObject BuildPlayerNode(string serverUrl)
    {
        GameObject node = Prefab("PlayerNode", null);
        node.AddComponent<PhotonView>();
        node.AddComponent<Renderer>().material = new Material();
        PlayerNodeController controller = node.AddComponent<PlayerNodeController>();
        controller.textDisplay = node.AddComponent<TextMeshPro>();
        PlayerNodeAudioController audio = node.AddComponent<PlayerNodeAudioController>();
        audio.speaker = node.AddComponent<Speaker>();
        audio.recorder = node.AddComponent<Recorder>();
        audio.audioSource = node.AddComponent<AudioSource>();
        node.AddComponent<SpeechRecorder>();
        WordSender sender = node.AddComponent<WordSender>();
        sender.playerNodeController = controller;
        sender.serverUrl = serverUrl;
        // The ten edges, Edge_0 to Edge_9, are the node's only children. Show reports child i as
        // an edge to PlayerNode_i, so their order matters.
        for (int i = 0; i < 10; i++)
        {
            GameObject edge = Prefab("Edge_" + i, node.transform);
            edge.AddComponent<LineRenderer>();
            EdgeController edgeController = edge.AddComponent<EdgeController>();
            edgeController.playerNodeController = controller;
            edgeController.dotlineMaterial = new Material();
        }
        return node;
    }

    // 入力行から使う操作
    public static Player Player(int actorNumber) => PhotonNetwork.PlayerList.First(p => p.ActorNumber == actorNumber);

    public static PlayerNodeController Node(int actorNumber)
    {
        // Only nodes on active objects are searched. A node is matched by the actor number of the
        // PhotonView on it or on its nearest ancestor, and First throws when there is no match.
        return UnityEngine.Object.FindObjectsOfType<PlayerNodeController>().First(n => n.photonView.OwnerActorNr == actorNumber);
    }

    public static void Join()
    {
        // AddPlayer gives the player the next actor number and raises OnPlayerEnteredRoom before
        // either object exists. Both prefabs are then owned by this new player, not by the local
        // one.
        Player player = PhotonNetwork.AddPlayer();
        PhotonNetwork.InstantiateAs(player, "InfoBoard", Vector3.zero, Quaternion.identity);
        PhotonNetwork.InstantiateAs(player, "PlayerNode", Vector3.zero, Quaternion.identity);
    }

    public static void Say(int actorNumber, string text)
    {
        // The shown PhotonView.RPC drops a MasterClient call unless the local player is master.
        // Otherwise it runs AssignSentence at once, with the actor number and text, on each
        // component of the node that has that method marked PunRPC.
        Node(actorNumber).GetComponent<SpeechRecorder>().photonView.RPC("AssignSentence", RpcTarget.MasterClient, actorNumber, text);
    }

    public static void Click(int actorNumber)
    {
        // GameObject.Find only sees active objects. An absent or hidden board therefore gives null
        // here, and the resulting NullReferenceException is printed by Program.
        GameObject button = GameObject.Find("InfoBoard_" + actorNumber).transform.GetChild(0).gameObject;
        if (button.activeSelf) button.GetComponent<InfoBoardAudioController>().OnClick();
        else Console.WriteLine("the button of InfoBoard_" + actorNumber + " is not shown");
    }

    public static void Show()
    {
        Transform camera = GameObject.Find("Main Camera").transform;
        Console.WriteLine($"Main Camera {camera.position} rotation {camera.rotation}");
        foreach (PlayerNodeController node in UnityEngine.Object.FindObjectsOfType<PlayerNodeController>())
        {
            PlayerNodeAudioController audio = node.GetComponent<PlayerNodeAudioController>();
            Console.WriteLine($"{node.name} {node.transform.position} color {node.GetComponent<Renderer>().material.color} volume {audio.audioSource.volume} speaker {audio.speaker.enabled} recorder {audio.recorder.enabled}");
            for (int i = 0; i < node.transform.childCount; i++)
            {
                LineRenderer line = node.transform.GetChild(i).GetComponent<LineRenderer>();
                // An edge with a start width of zero counts as hidden and is not printed.
                if (line != null && line.startWidth > 0) Console.WriteLine($"  edge to PlayerNode_{i} width {line.startWidth} {line.GetPosition(0)} - {line.GetPosition(1)}");
            }
        }
        Transform infoArea = GameObject.Find("InfoArea").transform;
        // Children are listed by index whatever their active state, so a hidden board is still
        // printed, with "active False".
        for (int i = 0; i < infoArea.childCount; i++)
        {
            InfoBoardController board = infoArea.GetChild(i).GetComponent<InfoBoardController>();
            GameObject button = board.transform.GetChild(0).gameObject;
            Console.WriteLine($"{board.name} active {board.gameObject.activeSelf} at {board.transform.localPosition.x} label {board.label.text} r {board.rText.text} theta {board.thetaText.text} x {board.xText.text} y {board.yText.text} color {board.image.color} text \"{board.textText.text}\" button {button.GetComponent<TextMeshProUGUI>().text} shown {button.activeSelf}");
        }
        foreach (AngleHueColorizer marker in UnityEngine.Object.FindObjectsOfType<AngleHueColorizer>())
            Console.WriteLine($"{marker.name} {marker.transform.position} color {marker.GetComponent<Renderer>().material.color}");
    }
}
