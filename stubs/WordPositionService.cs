// 単語位置サービスの代役: POST /position の文ごとに文字バイグラムの頻度ベクトルを作り、主成分分析 (SVD) で 2 次元に写す
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using MathNet.Numerics.LinearAlgebra;

public class WordPositionService : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public WordPositionService(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            try
            {
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/position") context.Response.StatusCode = 404;
                else
                {
                    string[] words = JsonDocument.Parse(context.Request.InputStream).RootElement.GetProperty("words").EnumerateArray().Select(w => w.GetString() ?? "").ToArray();
                    double[,] map = Map(words);
                    object positions = words.Select((w, i) => new { word = w, x = map[i, 0], y = map[i, 1] });
                    context.Response.ContentType = "application/json";
                    await JsonSerializer.SerializeAsync(context.Response.OutputStream, new { positions });
                }
            }
            catch (Exception)
            {
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }
    }

    public static double[,] Map(string[] sentences)
    {
        string[][] bigrams = sentences.Select(s => Enumerable.Range(0, Math.Max(s.Length - 1, 0)).Select(i => s.Substring(i, 2)).ToArray()).ToArray();
        string[] vocabulary = bigrams.SelectMany(b => b).Distinct().ToArray();
        // 空の文ばかりでも列が一つはあるように
        Matrix<double> counts = Matrix<double>.Build.Dense(sentences.Length, vocabulary.Length + 1);
        for (int i = 0; i < sentences.Length; i++)
            foreach (string bigram in bigrams[i])
                counts[i, Array.IndexOf(vocabulary, bigram)] += 1;
        Vector<double> mean = counts.ColumnSums() / sentences.Length;
        for (int i = 0; i < sentences.Length; i++)
            counts.SetRow(i, counts.Row(i) - mean);
        var svd = counts.Svd(true);
        double[,] map = new double[sentences.Length, 2];
        for (int i = 0; i < sentences.Length; i++)
            for (int k = 0; k < Math.Min(2, svd.S.Count); k++)
                map[i, k] = svd.U[i, k] * svd.S[k];
        return map;
    }

    public void Dispose() => listener.Close();
}
