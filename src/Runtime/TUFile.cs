// The port's runtime stand-in for the game library class TUFile (server POST body and server address).
using System;
using System.Configuration;
using System.Text;

internal class TUFile
{
    // サーバのアドレス: 設定ファイル (appSettings の "Server") から。無ければ空で、通信しない (テストは書き換える)
    public static string m_sServer = readServerSetting();

    // a に "ID=..&PASS=..&APL=..&CMD=..&PRM=.." を作る (値は URL エンコード, prm は null 可)
    public static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("ID=").Append(escape(id));
        sb.Append("&PASS=").Append(escape(pass));
        sb.Append("&APL=").Append(escape(apl));
        sb.Append("&CMD=").Append(escape(cmd));
        sb.Append("&PRM=").Append(escape(prm));
        a = new J_String(sb.ToString());
    }

    // サーバのアドレス (設定が無ければ null)
    public static J_String getServerURL()
    {
        if (string.IsNullOrEmpty(m_sServer)) {
            return null;
        }
        return new J_String(m_sServer);
    }

    private static string readServerSetting()
    {
        try {
            return ConfigurationManager.AppSettings["Server"];
        }
        catch (ConfigurationErrorsException) {
            return null;
        }
    }

    private static string escape(J_String s)
    {
        if (s == null) {
            return "";
        }
        // EscapeDataString は長い文字列 (セーブの Base64) を断るので区切って変換する
        string t = s.ToString();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < t.Length; ) {
            int n = System.Math.Min(16384, t.Length - i);
            if (n < t.Length - i && char.IsHighSurrogate(t[i + n - 1])) {
                n--;
            }
            sb.Append(Uri.EscapeDataString(t.Substring(i, n)));
            i += n;
        }
        return sb.ToString();
    }
}
