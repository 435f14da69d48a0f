// 宿主 (Unity エンジン) の役: 毎秒約 60 フレームを回し、標準入力の行をマイク、キー、他のプレイヤーの操作として渡す
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Windows.Speech;

// Standard input is read on a background thread and handed to the frame loop through this queue,
// so a blocking ReadLine never stalls the frames. When input ends, "/quit" is queued.
ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
        lines.Enqueue(line);
    lines.Enqueue("/quit");
}) { IsBackground = true }.Start();

// The same port is used by WordPositionService and by the URL given to every PlayerNode's
// WordSender. It is 8765 when no argument is given.
int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
using WordPositionService service = new WordPositionService(port);
Scene.Build($"http://127.0.0.1:{port}/position");
Stopwatch clock = Stopwatch.StartNew();
double last = 0;
float resume = 1;  // 入室して録音が始まってから行を受け取る
KeyCode[] held = { };
while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    // Game time advances by the real elapsed time, so "/wait 2" pauses line handling for about two
    // real seconds.
    Engine.Step((float)(now - last));
    last = now;
    if (Time.time >= resume)
    {
        foreach (KeyCode key in held)
            Input.Release(key);
        held = new KeyCode[0];
    }
    // The resume check is repeated for each line, so a "/wait" or "/key" line holds back the rest
    // of the queue until its time has passed.
    while (Time.time >= resume && lines.TryDequeue(out string line))
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (line == "/quit") return;
        try
        {
            if (!line.StartsWith("/")) DictationRecognizer.Hear(line);
            else if (words[0] == "/join") Scene.Join();
            else if (words[0] == "/leave") PhotonNetwork.RemovePlayer(Scene.Player(int.Parse(words[1])));
            else if (words[0] == "/say") Scene.Say(int.Parse(words[1]), string.Join(" ", words.Skip(2)));
            else if (words[0] == "/click") Scene.Click(int.Parse(words[1]));
            else if (words[0] == "/master") PhotonNetwork.SetMasterClient(Scene.Player(int.Parse(words[1])));
            else if (words[0] == "/wait") resume = Time.time + float.Parse(words[1]);
            else if (words[0] == "/show") Scene.Show();
            else if (words[0] == "/key")
            {
                // Every word between the command and the last word is a key name, matched
                // case-insensitively. For example, "/key LeftShift u 0.5" holds LeftShift and U
                // for half a second, and they are released at the first frame after that.
                held = words.Skip(1).SkipLast(1).Select(w => Enum.Parse<KeyCode>(w, true)).ToArray();
                foreach (KeyCode key in held)
                    Input.Press(key);
                resume = Time.time + float.Parse(words[^1]);
            }
            else Console.WriteLine("unknown line: " + line);
        }
        catch (Exception e)
        {
            Console.WriteLine(line + ": " + e.Message);
        }
    }
    Thread.Sleep(16);
}
