// Stand-in for the game's ranking/login server. The original server (and its sign-in) is not rebuilt:
// this small in-memory HTTP server only lets the game's own net code run.
//   mono StandInServer.exe [port]        listens on http://127.0.0.1:port/ (default 8080)
// Request: POST, body "ID=..&PASS=..&APL=..&CMD=..&PRM=.." (URL-encoded, as TUFile.getPostHed builds it).
// Answer: plain UTF-8 text. First line "OK" or "OK <value>" (status 200) or "NG <reason>" (status 403);
// for RANKING and ENTRY the next lines are the ranking, "nickname<TAB>assets", highest assets first.
//   LOGIN    an ID with a password; a new ID is registered, a known ID needs its password; no empty ID
//   ENTRY    (logged-in ID) PRM = "nickname\nassets"; answers "OK <rank of the entry>" and the ranking
//   RANKING  the ranking
//   SAVE     (logged-in ID) PRM = the save file in Base64; kept by ID; answers "OK <bytes>"
// Nothing is written to disk: the data lasts as long as the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StandInServer
{
    public class RankingServer
    {
        private HttpListener m_listener;
        private Thread m_thread;
        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_pass = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, long>> m_entries = new List<KeyValuePair<string, long>>();
        private readonly Dictionary<string, byte[]> m_saves = new Dictionary<string, byte[]>();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            new RankingServer().Start(port);
            Console.WriteLine("Stand-in server on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            m_thread = new Thread(run);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Stop()
        {
            m_listener.Close();
            m_thread.Join(2000);
        }

        // the save bytes kept for an ID (null if none)
        public byte[] GetSave(string id)
        {
            lock (m_lock) {
                byte[] b;
                return m_saves.TryGetValue(id, out b) ? b : null;
            }
        }

        private void run()
        {
            while (true) {
                HttpListenerContext ctx;
                try {
                    ctx = m_listener.GetContext();
                }
                catch (Exception) {
                    return;
                }
                try {
                    string body;
                    using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) {
                        body = r.ReadToEnd();
                    }
                    string answer;
                    lock (m_lock) {
                        answer = answerFor(parse(body));
                    }
                    byte[] b = Encoding.UTF8.GetBytes(answer);
                    ctx.Response.StatusCode = answer.StartsWith("OK") ? 200 : 403;
                    ctx.Response.ContentType = "text/plain; charset=utf-8";
                    ctx.Response.ContentLength64 = b.Length;
                    ctx.Response.OutputStream.Write(b, 0, b.Length);
                    ctx.Response.Close();
                }
                catch (Exception e) {
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }

        private static Dictionary<string, string> parse(string body)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string kv in body.Split('&')) {
                int i = kv.IndexOf('=');
                if (i > 0) {
                    d[kv.Substring(0, i)] = Uri.UnescapeDataString(kv.Substring(i + 1).Replace('+', ' '));
                }
            }
            return d;
        }

        private static string get(Dictionary<string, string> d, string key)
        {
            string s;
            return d.TryGetValue(key, out s) ? s : "";
        }

        private string answerFor(Dictionary<string, string> q)
        {
            string id = get(q, "ID"), pass = get(q, "PASS"), cmd = get(q, "CMD"), prm = get(q, "PRM");
            string known;
            bool loggedIn = m_pass.TryGetValue(id, out known) && known == pass;
            string answer;
            if (cmd == "LOGIN") {
                if (id == "" || pass == "") {
                    answer = "NG Enter an ID and a password";
                }
                else if (known != null && known != pass) {
                    answer = "NG Wrong password";
                }
                else {
                    m_pass[id] = pass;
                    answer = known == null ? "OK New ID" : "OK";
                }
            }
            else if (cmd == "RANKING") {
                answer = "OK" + ranking();
            }
            else if (!loggedIn) {
                answer = "NG Not logged in";
            }
            else if (cmd == "ENTRY") {
                int i = prm.LastIndexOf('\n');
                long assets;
                if (i <= 0 || !long.TryParse(prm.Substring(i + 1), out assets)) {
                    answer = "NG Bad entry";
                }
                else {
                    KeyValuePair<string, long> e = new KeyValuePair<string, long>(prm.Substring(0, i), assets);
                    int rank = 0;
                    while (rank < m_entries.Count && m_entries[rank].Value >= assets) {
                        rank++;
                    }
                    m_entries.Insert(rank, e);
                    answer = "OK " + (rank + 1) + ranking();
                }
            }
            else if (cmd == "SAVE") {
                try {
                    byte[] b = Convert.FromBase64String(prm);
                    m_saves[id] = b;
                    answer = "OK " + b.Length;
                }
                catch (FormatException) {
                    answer = "NG Bad save data";
                }
            }
            else {
                answer = "NG Unknown command";
            }
            Console.WriteLine(cmd + " " + id + " -> " + answer.Split('\n')[0]);
            return answer;
        }

        // "\nnickname\tassets" for each entry, highest first (m_entries is kept sorted)
        private string ranking()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, long> e in m_entries) {
                sb.Append('\n').Append(e.Key.Replace('\n', ' ').Replace('\t', ' ')).Append('\t').Append(e.Value);
            }
            return sb.ToString();
        }
    }
}
