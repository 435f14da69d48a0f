/*
 * xUnit tests that drive the example scene step by step and check the static Parameter fields,
 * objects found by name and captured console text. The constructor, which xUnit runs afresh for
 * each test, resets the Parameter arrays, routes stdout and stderr into one StringWriter and
 * builds the scene with a /position URL on a fixed local port. Simulated time moves only through
 * Run and Until, each stepping Engine by 0.05 s. Parallel runs are turned off because the tests
 * share these statics and the console. Only SentenceMovesNodeToMappedPlace starts a
 * WordPositionService on that port.
 */
using System;
using System.IO;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Windows.Speech;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// example/ のシーンとプレハブで、一つずつ新しいシーンから
public class JobTests
{
    private const int Port = 18765;
    /// <summary>
    /// Tests search this for "Exception" and for the master's send messages.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        Parameter.word = new string[6];
        Parameter.masterPosition = new Vector3[10];
        Parameter.voiceConnection = new bool[10, 10];
        Console.SetOut(log);
        Console.SetError(log);
        Scene.Build($"http://127.0.0.1:{Port}/position");
    }

    private static void Run(float seconds)
    {
        // The step count is seconds / 0.05, rounded: Run(0.2f) gives 4 steps and Run(1) gives 20.
        for (int i = 0; i < Math.Round(seconds / 0.05f); i++)
            Engine.Step(0.05f);
    }

    private static void Until(Func<bool> condition)
    {
        // The 30 s limit is wall-clock time. The condition is checked before each step, so a
        // condition that is already true costs no step, and one that never holds fails the
        // assertion instead of hanging.
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!condition())
        {
            Assert.True(DateTime.Now < end);
            Engine.Step(0.05f);
        }
    }

    private static GameObject Button(int actorNumber) => GameObject.Find("InfoBoard_" + actorNumber).transform.GetChild(0).gameObject;

    [Fact]
    public void JoinPlacesOwnBoardAndNode()
    {
        Run(0.2f);
        GameObject board = GameObject.Find("InfoBoard_1");
        Assert.Equal("InfoArea", board.transform.parent.name);
        Assert.Equal("1", board.GetComponent<InfoBoardController>().label.text);
        Assert.Equal(new Vector3(10, 0, 10), GameObject.Find("PlayerNode_1").transform.position);
    }

    [Fact]
    public void SpeechJoinsWordHistoryAfterSilenceRestart()
    {
        // The assertion pins the whole history, every 。 mark included, so any change in how marks
        // are added breaks it.
        Run(25);
        DictationRecognizer.Hear("こんにちは");
        DictationRecognizer.Hear("元気です");
        Run(Parameter.recordInterval);
        Assert.Equal("。。。。。こんにちは。元気です。。", Parameter.masterSentence[1]);
    }

    [Fact]
    public void SpeechOfNonMasterIsLeftToMaster()
    {
        // After this, the local player has actor number 2, and its speech leaves its own entry
        // empty.
        PhotonNetwork.AddPlayer();
        Run(0.2f);
        DictationRecognizer.Hear("こんにちは");
        Run(Parameter.recordInterval);
        Assert.Equal(2, PhotonNetwork.LocalPlayer.ActorNumber);
        Assert.Equal("", Parameter.masterSentence[2]);
    }

    [Fact]
    public void InfoBoardsSpreadAndAnchorsFollowBoardCount()
    {
        Run(0.2f);
        Scene.Join();
        Scene.Join();
        Run(0.2f);
        Assert.DoesNotContain("Exception", log.ToString());
        Transform area = GameObject.Find("InfoArea").transform;
        Assert.Equal(3, area.childCount);
        for (int i = 0; i < 3; i++)
            Assert.Equal(300 * i - 300, area.GetChild(i).localPosition.x, 3);
        // Entries 0 and 9 are empty with three players and hold fixed sentences once one player
        // leaves.
        Assert.Equal("", Parameter.masterSentence[0]);
        Assert.Equal("", Parameter.masterSentence[9]);

        PhotonNetwork.RemovePlayer(Scene.Player(2));
        // Removal takes effect without a step, and the two remaining boards move to -200 and 200.
        Assert.Equal(2, area.childCount);
        Assert.Equal(-200, area.GetChild(0).localPosition.x, 3);
        Assert.Equal(200, area.GetChild(1).localPosition.x, 3);
        Assert.Equal("日本の首都は東京です", Parameter.masterSentence[0]);
        Assert.Equal("太陽に向かって走る少年", Parameter.masterSentence[9]);
    }

    [Fact]
    public void ClickTogglesVoiceLink()
    {
        Run(0.2f);
        Scene.Join();
        Run(0.2f);
        // Clicking board 2 flips voiceConnection[1, 2], with the local actor as the row and the
        // clicked actor as the column.
        Assert.False(Button(1).activeSelf);
        TMPro.TextMeshProUGUI label = Button(2).GetComponent<TMPro.TextMeshProUGUI>();
        Scene.Click(2);
        Assert.True(Parameter.voiceConnection[1, 2]);
        Assert.Equal("ON", label.text);
        Scene.Click(2);
        Assert.False(Parameter.voiceConnection[1, 2]);
        Assert.Equal("OFF", label.text);
    }

    [Fact]
    public void VoiceAudioFollowsConnectionToLocalPlayer()
    {
        Run(0.2f);
        Scene.Join();
        Run(0.2f);
        PlayerNodeAudioController own = Scene.Node(1).GetComponent<PlayerNodeAudioController>();
        PlayerNodeAudioController other = Scene.Node(2).GetComponent<PlayerNodeAudioController>();
        // The own node records but does not play. The other node plays as 2D sound at volume 0
        // until voiceConnection[2, 1] is set.
        Assert.True(own.recorder.enabled);
        Assert.False(own.speaker.enabled);
        Assert.True(other.speaker.enabled);
        Assert.Equal(0f, other.audioSource.spatialBlend);
        Assert.Equal(0f, other.audioSource.volume);
        Parameter.voiceConnection[2, 1] = true;
        Run(0.1f);
        Assert.Equal(1f, other.audioSource.volume);
        Assert.Equal(0f, own.audioSource.volume);
        // Actor 10 equals the length of the 10-entry arrays set in the constructor. The check is
        // that its click, speech and repositioning log no exception.
        for (int i = 3; i <= 10; i++)
            Scene.Join();
        Run(0.1f);
        Scene.Click(10);
        Scene.Say(10, "こんにちは");
        Scene.Node(10).ManualUpdatePosition();
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void CameraMovesTiltsAndResets()
    {
        Run(0.1f);
        Transform camera = GameObject.Find("Main Camera").transform;
        Vector3 start = camera.position;
        // Holding Up for 1 s (20 steps) must raise the camera by 5 units.
        Input.Press(KeyCode.UpArrow);
        Run(1);
        Assert.Equal(start.y + 5, camera.position.y, 3);
        Input.Press(KeyCode.LeftShift);
        Run(0.5f);
        Input.Release(KeyCode.LeftShift);
        Input.Release(KeyCode.UpArrow);
        Assert.NotEqual(Quaternion.identity, camera.rotation);
        Input.Press(KeyCode.Backspace);
        Run(0.05f);
        Assert.Equal(start, camera.position);
        Assert.Equal(Quaternion.identity, camera.rotation);
    }

    [Fact]
    public void HueMarkerColouredByAngleAndDistance()
    {
        // HSVToRGB(0.25, 0.5, 1) gives h = 1.5, so case 1 with f = 0.5, p = 0.5 and q = 0.75,
        // which yields (0.75, 1, 0.5).
        Run(0.1f);
        // (0, 5, 0): 角度 90° で色相 0.25、距離 5 で彩度 0.5
        Color color = GameObject.Find("HueMarker_1").GetComponent<Renderer>().material.color;
        Assert.Equal(0.75f, color.r, 3);
        Assert.Equal(1f, color.g, 3);
        Assert.Equal(0.5f, color.b, 3);
    }

    [Fact]
    public void SentenceMovesNodeToMappedPlace()
    {
        using WordPositionService service = new WordPositionService(Port);
        Run(0.2f);
        DictationRecognizer.Hear("今日はいい天気ですね");
        Run(Parameter.recordInterval);
        Until(() => Parameter.masterPosition[1] != Parameter.masterPosition[2]);
        Run(Scene.Node(1).moveDuration + 0.1f);
        // The place is entry 1 minus entry 0, scaled by positionScale. r is its distance in the
        // x-z plane and theta its angle lifted into [0, 2π), so -π/2 becomes 3π/2, which is hue
        // 0.75.
        Vector3 place = (Parameter.masterPosition[1] - Parameter.masterPosition[0]) * Parameter.positionScale;
        float r = new Vector2(place.x, place.z).magnitude, theta = Mathf.Atan2(place.z, place.x);
        if (theta < 0) theta += 2 * Mathf.PI;
        Assert.Equal(place, Scene.Node(1).transform.position);
        // Saturation is r / 10 capped at 1, so nodes 10 or more out are fully saturated.
        Assert.Equal(Color.HSVToRGB(theta / (2 * Mathf.PI), Mathf.Clamp01(r / 10), 1), Scene.Node(1).GetComponent<Renderer>().material.color);
        InfoBoardController board = GameObject.Find("InfoBoard_1").GetComponent<InfoBoardController>();
        Assert.Equal($"{r:F2} {theta:F2} {place.x:F2} {place.z:F2}", $"{board.rText.text} {board.thetaText.text} {board.xText.text} {board.yText.text}");
        Assert.EndsWith("今日はいい天気ですね。。", board.textText.text);
    }

    [Fact]
    public void FailedRequestLeavesPlacesAlone()
    {
        // No service is started here, so the test waits for the failure message. Every place stays
        // zero and the node keeps (10, 0, 10).
        Until(() => log.ToString().Contains("サーバー送信失敗"));
        Assert.All(Parameter.masterPosition, p => Assert.Equal(Vector3.zero, p));
        Assert.Equal(new Vector3(10, 0, 10), Scene.Node(1).transform.position);
    }

    [Fact]
    public void NewMasterStartsSending()
    {
        // The log line must appear as soon as SetMasterClient returns, before any further step.
        PhotonNetwork.AddPlayer();
        Run(1);
        Assert.DoesNotContain("サーバー送信開始", log.ToString());
        PhotonNetwork.SetMasterClient(PhotonNetwork.LocalPlayer);
        Assert.Contains("サーバー送信開始", log.ToString());
    }

    [Fact]
    public void EdgeFollowsVoiceLink()
    {
        Run(0.2f);
        Scene.Join();
        Run(0.2f);
        Transform node = GameObject.Find("PlayerNode_1").transform, other = GameObject.Find("PlayerNode_2").transform;
        // The edge is the node's third child. Its width follows the link, its start follows the
        // own node, and its end follows the other node after a step.
        LineRenderer edge = node.GetChild(2).GetComponent<LineRenderer>();
        Scene.Click(2);
        Run(0.1f);
        Assert.Equal(Parameter.edgeWidth, edge.startWidth);
        Assert.Equal(Parameter.edgeWidth, edge.endWidth);
        Assert.Equal(node.position, edge.GetPosition(0));
        other.position = new Vector3(1, 2, 3);
        Run(0.1f);
        Assert.Equal(other.position, edge.GetPosition(1));
        Scene.Click(2);
        Run(0.1f);
        Assert.Equal(0, edge.startWidth);
    }
}
