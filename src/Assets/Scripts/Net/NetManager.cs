/*
 * Posts JSON over one shared HttpClient on worker tasks and hands each reply back on the main
 * thread. Post builds the request, starts a task that fills a Reply and enqueues it, and counts
 * the request as pending. Update drains the queue every frame, invokes each callback and
 * decrements the count. The lock callbacks from SetUILock fire only when the pending count goes
 * from 0 to 1 and from 1 back to 0. So overlapping requests open and close the lock once.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// 网络请求管理 异步发送HTTP POST(JSON), 请求期间显示UI锁, 回复在主线程(Update)中交回
/// </summary>
public class NetManager : MonoSingleton<NetManager>
{
    /// <summary>
    /// 服务器地址的环境变量名, 未设置时使用DConfig.gameServer
    /// </summary>
    public const string ServerEnvName = "DARKHERO_SERVER";

    /// <summary>
    /// 请求超时(秒)
    /// </summary>
    public const int TimeoutSeconds = 10;

    /// <summary>
    /// Shared by every request, with proxies off. A request that exceeds the timeout throws inside
    /// its task and becomes a failed Reply.
    /// </summary>
    private static readonly HttpClient httpClient = new HttpClient(new HttpClientHandler { UseProxy = false })
    {
        Timeout = TimeSpan.FromSeconds(TimeoutSeconds)
    };

    /// <summary>
    /// 一个已收到的回复(或失败)
    /// </summary>
    private class Reply
    {
        public bool isOk;
        public string text;
        public string error;
        public Action<bool, string> callBack;
    }

    //工作线程放入, 主线程取出
    private readonly ConcurrentQueue<Reply> replies = new ConcurrentQueue<Reply>();
    //未收到回复的请求数
    private int pendingNum;

    /// <summary>
    /// Either callback may be null, and then its transition does nothing.
    /// </summary>
    private Action mOpenUICallBack;
    private Action mCloseUICallBack;

    /// <summary>
    /// 服务器地址: 环境变量DARKHERO_SERVER, 否则DConfig.gameServer (不带末尾的/)
    /// </summary>
    public static string GetServerUrl()
    {
        string url = Environment.GetEnvironmentVariable(ServerEnvName);
        if (string.IsNullOrWhiteSpace(url))
        {
            url = DConfig.gameServer;
        }
        // Whitespace and trailing slashes are removed, because every path constant begins with /.
        // Otherwise a configured value ending in / would give a double slash.
        return url.Trim().TrimEnd('/');
    }

    /// <summary>
    /// 设置UI锁打开与关闭回调
    /// </summary>
    public void SetUILock(Action open, Action close)
    {
        mOpenUICallBack = open;
        mCloseUICallBack = close;
    }

    /// <summary>
    /// 是否有请求未收到回复
    /// </summary>
    public bool IsBusy()
    {
        return pendingNum > 0;
    }

    /// <summary>
    /// 是否有回复等待主线程交回
    /// </summary>
    public bool HasReply()
    {
        return !replies.IsEmpty;
    }

    /// <summary>
    /// 发送POST请求 json:请求体 accessToken:访问令牌(可空)
    /// callBack(isOk, text)在主线程调用: isOk=收到2xx回复, text=回复正文(网络失败时为null)
    /// </summary>
    public void Post(string path, string json, string accessToken, Action<bool, string> callBack)
    {
        string url = GetServerUrl() + path;
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
        // A null body is sent as an empty JSON object.
        request.Content = new StringContent(json ?? "{}", Encoding.UTF8, "application/json");
        if (!string.IsNullOrEmpty(accessToken))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        // The task touches no Unity objects. It only builds a Reply, so the callback can run later
        // in Update on the main thread.
        Task.Run(async () =>
        {
            Reply reply = new Reply { callBack = callBack };
            try
            {
                using (HttpResponseMessage response = await httpClient.SendAsync(request))
                {
                    // The body is read for every status, so an error reply still reaches the
                    // callback. isOk reflects only whether the status is 2xx.
                    reply.text = await response.Content.ReadAsStringAsync();
                    reply.isOk = response.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                // Connection errors and timeouts end up here with text null. The message is logged
                // later on the main thread.
                reply.isOk = false;
                reply.text = null;
                reply.error = url + " " + e.GetType().Name + ": " + e.Message;
            }
            finally
            {
                // Disposed once sent, whatever the outcome, so each Post builds a fresh request.
                request.Dispose();
            }
            // Enqueued after the try, so each task that finishes leaves exactly one Reply, which
            // keeps pendingNum balanced.
            replies.Enqueue(reply);
        });

        pendingNum++;
        // For example, three overlapping posts call the open callback only once, on the first.
        if (pendingNum == 1 && mOpenUICallBack != null)
        {
            mOpenUICallBack.Invoke();
        }
    }

    /// <summary>
    /// 主线程交回回复(先交回, 再计数), 最后一个回复交回后关闭UI锁
    /// </summary>
    private void Update()
    {
        while (replies.TryDequeue(out Reply reply))
        {
            // A throwing callback is logged, and the remaining replies are still delivered this
            // frame.
            try
            {
                if (reply.error != null)
                {
                    Debug.LogWarning("网络请求失败: " + reply.error);
                }
                if (reply.callBack != null)
                {
                    reply.callBack.Invoke(reply.isOk, reply.text);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // Done in finally, so a failing callback still releases its count. The close
                // callback runs once the last outstanding reply is handed back.
                pendingNum--;
                if (pendingNum == 0 && mCloseUICallBack != null)
                {
                    mCloseUICallBack.Invoke();
                }
            }
        }
    }
}
