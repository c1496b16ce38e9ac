// Stand-in for UnityEngine's WWW (URL escaping only) and GUILayout (an immediate-mode label printed to the console).
using System;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (char.IsAsciiLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }
    }

    public static class GUILayout
    {
        public static void Label(string text) { Console.WriteLine(text); }
    }
}
