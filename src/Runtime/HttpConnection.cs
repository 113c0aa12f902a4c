// The port's runtime stand-in for the DoJa class com.nttdocomo.io.HttpConnection (over System.Net).
using System;
using System.IO;
using System.Net;

internal class HttpConnection
{
    // HTTP ステータス, 通信エラーなら -1 (connect 前は 0)
    public int m_iResponseCode;

    private string m_sURL;
    private byte[] m_baPost;
    private byte[] m_baResponse;

    private const int TIMEOUT = 5000;

    // postData を POST する
    public HttpConnection(J_String url, sbyte[] postData)
    {
        // The URL bytes are decoded as UTF-8.
        m_sURL = url.ToString();
        // The post data is copied bit for bit from sbyte to byte, so the caller changing its array
        // later does not change the request.
        m_baPost = new byte[postData.Length];
        Buffer.BlockCopy(postData, 0, m_baPost, 0, postData.Length);
        // A connection starts with an empty body, so openInputStream works even before connect is
        // called.
        m_baResponse = new byte[0];
        m_iResponseCode = 0;
    }

    public void connect()
    {
        // The old body is cleared first, so a failed second connect cannot leave data from the
        // first one.
        m_baResponse = new byte[0];
        try {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(m_sURL);
            // TIMEOUT milliseconds apply to connecting and to each read or write.
            req.Timeout = TIMEOUT;
            req.ReadWriteTimeout = TIMEOUT;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = m_baPost.Length;
            using (Stream s = req.GetRequestStream()) {
                s.Write(m_baPost, 0, m_baPost.Length);
            }
            // Only a success status reaches this point, because GetResponse throws WebException
            // for 4xx and 5xx.
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse()) {
                readResponse(res);
            }
        }
        catch (WebException e) {
            // 4xx/5xx は応答あり, それ以外は通信エラー
            HttpWebResponse res = e.Response as HttpWebResponse;
            // A non-null response means the server answered. readResponse sets the status before
            // reading the body, so if the body fails the code stays and the body is empty.
            if (res != null) {
                try {
                    readResponse(res);
                }
                catch (Exception) {
                    m_baResponse = new byte[0];
                }
                res.Close();
            }
            else {
                m_baResponse = new byte[0];
                // There was no answer at all, for example a timeout or a refused connection.
                m_iResponseCode = -1;
            }
        }
        catch (Exception) {
            // Catches other errors, such as a URL that WebRequest.Create rejects.
            m_baResponse = new byte[0];
            m_iResponseCode = -1;
        }
    }

    public InputStream openInputStream()
    {
        // Each call returns a new stream that reads the same body from its start.
        return new InputStream(m_baResponse);
    }

    public void close()
    {
        // Only the body is dropped, and m_iResponseCode keeps its value.
        m_baResponse = new byte[0];
    }

    private void readResponse(HttpWebResponse res)
    {
        m_iResponseCode = (int)res.StatusCode;
        using (Stream s = res.GetResponseStream())
        using (MemoryStream ms = new MemoryStream()) {
            s.CopyTo(ms);
            m_baResponse = ms.ToArray();
        }
    }
}
