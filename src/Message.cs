using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メッセージデータ
/// Texts are read from a TextAsset of "KEY=text" lines (Resources/Message.txt); the key is the
/// enum name. "\n" in a text is a line feed, "\\" a backslash; lines starting with '#' are comments.
/// </summary>
public class Message
{
    public enum Game_msg
    {
        GAME_TITLE,
        ANDROID_URL,
        COMMON_SNS_MSG,
        SNS_HASH_TAG,
        RESULT_SNS_WIN_MSG,
        RESULT_SNS_LOSE_MSG,

        // 階級名: (Game_msg)(8 + n) は CLASS_n
        CLASS_0 = 8,
        CLASS_1,
        CLASS_2,
        CLASS_3,
        CLASS_4,
    }

    public enum Common_msg
    {
        LINE_FEED,
        ME,
        ERROR_FATOL,
        ERROR_UPGRADE,
        WAITING,
    }

    private Dictionary<string, string> m_Texts = new Dictionary<string, string>();

    /// <summary>
    /// 読み込み. A missing asset gives an empty table (every text is then empty).
    /// </summary>
    public static Message Load(string path)
    {
        Message message = new Message();
        TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning("Message: " + path + " not found");
            return message;
        }

        foreach (string rawLine in asset.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            if (line.Length == 0 || line[0] == '#')
            {
                continue;
            }
            int index = line.IndexOf('=');
            if (index <= 0)
            {
                continue;
            }
            message.m_Texts[line.Substring(0, index).Trim()] = Unescape(line.Substring(index + 1));
        }
        return message;
    }

    public string Get(Game_msg msg)
    {
        return Get(msg.ToString());
    }

    public string Get(Common_msg msg)
    {
        return Get(msg.ToString());
    }

    private string Get(string key)
    {
        string text;
        if (m_Texts.TryGetValue(key, out text))
        {
            return text;
        }
        Debug.LogWarning("Message: no text for " + key);
        return string.Empty;
    }

    private static string Unescape(string text)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\' && i + 1 < text.Length)
            {
                char next = text[++i];
                if (next == 'n')
                {
                    builder.Append('\n');
                }
                else
                {
                    builder.Append(next);
                }
                continue;
            }
            builder.Append(c);
        }
        return builder.ToString();
    }
}
