/*
 * Performs HTTP GET requests with a single timeout for both connecting and reading. The stream
 * overload buffers the entire response body into a `MemoryStream` positioned at 0. The string
 * overload decodes that buffer with the given encoding.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LordaTor.NetUtility
{
    /// <summary>
    /// HTTP 请求
    /// </summary>
    public class Http
    {
        /// <summary>
        /// 以 GET 方式请求地址，按指定编码返回响应文本
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="timeout">超时（毫秒）</param>
        /// <param name="encoding">响应文本的编码</param>
        /// <returns></returns>
        public static string Request(string url, int timeout, Encoding encoding)
        {
            using (Stream stream = Request(url, timeout))
            {
                // `StreamReader` still honours a byte order mark in the body over the encoding
                // argument.
                using (StreamReader reader = new StreamReader(stream, encoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 以 GET 方式请求地址，返回响应内容（可定位的内存流）
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="timeout">超时（毫秒）</param>
        /// <returns></returns>
        public static Stream Request(string url, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // `Timeout` bounds `GetResponse`, and `ReadWriteTimeout` bounds each read of the
            // response stream.
            request.Timeout = timeout;
            request.ReadWriteTimeout = timeout;
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // The body is copied out before the response is disposed. The caller
                        // receives a seekable stream it must dispose, and large bodies are held
                        // entirely in memory.
                        MemoryStream result = new MemoryStream();
                        responseStream.CopyTo(result);
                        result.Position = 0;
                        return result;
                    }
                }
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.Timeout)
            {
                // Mono 仍把超时请求的连接记作占用（每个主机默认 2 个），直到对方应答；关掉它，后面的请求才能发出
                request.ServicePoint.CloseConnectionGroup(request.ConnectionGroupName);
                // The original exception is rethrown unchanged. WebExceptions other than timeouts
                // skip this block and propagate directly.
                throw;
            }
        }
    }
}
