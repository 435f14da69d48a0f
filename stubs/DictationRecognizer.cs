// Windows の音声認識 (UnityEngine.Windows.Speech) の代役: マイクとディクテーションの代わりに、宿主が聞かせた句を認識結果として渡す
using System;
using System.Collections.Generic;

namespace UnityEngine.Windows.Speech
{
    public enum ConfidenceLevel { High, Medium, Low, Rejected }
    public enum DictationCompletionCause { Complete, TimeoutExceeded }
    public enum SpeechSystemStatus { Stopped, Running, Failed }

    public sealed class DictationRecognizer : IDisposable
    {
        private static readonly List<DictationRecognizer> running = new List<DictationRecognizer>();
        private float heardAt;
        public float AutoSilenceTimeoutSeconds { get; set; } = 20f;
        public SpeechSystemStatus Status { get; private set; }
        public event Action<string, ConfidenceLevel> DictationResult;
        public event Action<string, int> DictationError;
        public event Action<DictationCompletionCause> DictationComplete;

        public void Start()
        {
            Status = SpeechSystemStatus.Running;
            heardAt = Time.time;
            if (!running.Contains(this)) running.Add(this);
        }

        public void Stop()
        {
            Status = SpeechSystemStatus.Stopped;
            running.Remove(this);
        }

        public void Dispose() => Stop();

        // 宿主がマイクに句を聞かせる (メインスレッドから)
        public static void Hear(string phrase)
        {
            // Every running recognizer gets the phrase at once as a final High-confidence result,
            // and its silence timer restarts. This stub has no hypothesis events, unlike Unity's
            // DictationRecognizer, which also raises DictationHypothesis.
            foreach (DictationRecognizer recognizer in running.ToArray())
            {
                recognizer.heardAt = Time.time;
                recognizer.DictationResult?.Invoke(phrase, ConfidenceLevel.High);
            }
        }

        internal static void Tick()
        {
            foreach (DictationRecognizer recognizer in running.ToArray())
            {
                if (Time.time - recognizer.heardAt >= recognizer.AutoSilenceTimeoutSeconds)
                {
                    recognizer.Stop();
                    recognizer.DictationComplete?.Invoke(DictationCompletionCause.TimeoutExceeded);
                }
            }
        }
    }
}
