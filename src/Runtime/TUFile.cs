// The port's runtime stand-in for the game library class TUFile (server POST body and server address).
using System;
using System.Configuration;
using System.Text;

internal class TUFile
{
    private const string DEFAULT_SERVER = "http://127.0.0.1:8080/";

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

    // 設定ファイル (appSettings の "Server") のサーバアドレス
    public static J_String getServerURL()
    {
        string s = null;
        try {
            s = ConfigurationManager.AppSettings["Server"];
        }
        catch (ConfigurationErrorsException) {
            s = null;
        }
        if (string.IsNullOrEmpty(s)) {
            s = DEFAULT_SERVER;
        }
        return new J_String(s);
    }

    private static string escape(J_String s)
    {
        if (s == null) {
            return "";
        }
        return Uri.EscapeDataString(s.ToString());
    }
}
