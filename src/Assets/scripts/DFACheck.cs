/*
 * Filters listed words out of text. Awake reads the word asset once into a character trie.
 * fn_FilterStr then walks the input from left to right, asks fn_MatchLength for the longest listed
 * word starting at each position, and either stars that word out or drops it. If the asset is
 * missing, the trie stays empty and every string comes back unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敏感词过滤（DFA）：词表 Resources/Datas/DFAWords 每行一个词，建成字典树后逐字匹配最长的词
/// </summary>
public class DFACheck : MonoBehaviour
{
    public static DFACheck self;

    class WordNode
    {
        public bool isEnd;
        public Dictionary<char, WordNode> next = new Dictionary<char, WordNode>();
    }
    readonly WordNode Root = new WordNode();

    void Awake()
    {
        self = this;
        TextAsset words = Resources.Load("Datas/DFAWords") as TextAsset;
        if (words == null)
            return;
        foreach (string line in words.text.Split('\n'))
        {
            string word = line.Trim();
            WordNode node = Root;
            foreach (char c in word)
            {
                if (!node.next.ContainsKey(c))
                    node.next[c] = new WordNode();
                node = node.next[c];
            }
            // A blank line leaves node at Root and sets Root.isEnd to false, so a match of length
            // zero is never reported.
            node.isEnd = word.Length > 0;
        }
    }

    // 从 start 开始能匹配到的最长敏感词长度，没有为 0
    int fn_MatchLength(string content, int start)
    {
        int length = 0;
        WordNode node = Root;
        // TryGetValue moves node one character down the trie, and the loop stops at the first
        // character that has no branch; with "ab" and "abcd" listed, "abcx" gives 2.
        for (int i = start; i < content.Length && node.next.TryGetValue(content[i], out node); i++)
        {
            if (node.isEnd)
                length = i - start + 1;
        }
        return length;
    }

    /// <summary> isReplace：敏感词换成 *，否则删去 </summary>
    public string fn_FilterStr(string content, bool isReplace)
    {
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        for (int i = 0; i < content.Length; )
        {
            int length = fn_MatchLength(content, i);
            if (length == 0)
            {
                result.Append(content[i++]);
                continue;
            }
            if (isReplace)
                result.Append('*', length);
            // A matched word is skipped whole, so "xaby" with "ab" listed gives "x**y" when
            // replacing and "xy" otherwise.
            i += length;
        }
        return result.ToString();
    }
}
